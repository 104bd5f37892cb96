/*
 * On first load, the page reads customer rows and their detail rows in one batch, links them by
 * CUSTOMERID and binds the customer rows to gvParent. GetChildRelation turns a bound customer row
 * into a view of its matching detail rows. Row binding stores each row's index on its image
 * button. The row command reads that index back to show or hide that row's child grid and swap its
 * icon.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace TEstCascade
{
    public partial class _Default : System.Web.UI.Page
    {
        string connectionString;
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }
     
        protected void Page_Load(object sender, EventArgs e)
        {
          if(!IsPostBack)
            {
              DataSet ds = GetData();
              // The batch fills tables in query order, so CUSTOMERINFO becomes Parent and
              // CUSTOMERDETAIL becomes Child.
              ds.Tables[0].TableName = "Parent";
              ds.Tables[1].TableName = "Child";
              // With createConstraints false, no key constraints are added, so detail rows without
              // a matching customer do not stop Add.
              DataRelation relation = new DataRelation("Relation", ds.Tables["Parent"].Columns["CUSTOMERID"], ds.Tables["Child"].Columns["CUSTOMERID"], false);
              relation.Nested = true;
              ds.Relations.Add(relation);
              gvParent.DataSource = ds;
              gvParent.DataMember = "Parent";
              gvParent.DataBind();
            }
          
        }
       
        protected DataView GetChildRelation(object pDataItem, string pRelation)
        {
            // A null item returns null, but any item that is not a DataRowView makes this cast
            // throw.
            DataRowView row = (DataRowView)pDataItem;
            if (row != null)
                return row.CreateChildView(pRelation); 
            return null;
        }

        protected void gvParent_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "expand")
            {
                // This is the index written in gvParent_RowDataBound, so "3" selects
                // gvParent.Rows[3].
                int RowIndex = Convert.ToInt16(e.CommandArgument.ToString());
                ImageButton button = (ImageButton)gvParent.Rows[RowIndex].FindControl("btnImage");

                // The add image marks a collapsed row, which is then expanded; any other URL
                // collapses the row.
                if (button.ImageUrl.ToLower().Contains("add-button--thin-line--ios-7-interface-symbol_318-33624 (1).jpg"))
                {
                    button.ImageUrl = "Images/plainicon.com-43942-128px.png";
                    ((GridView)gvParent.Rows[RowIndex].FindControl("gvChild")).Visible = true;
                }
                else
                {
                    button.ImageUrl = "Images/add-button--thin-line--ios-7-interface-symbol_318-33624 (1).jpg";

                    ((GridView)gvParent.Rows[RowIndex].FindControl("gvChild")).Visible = false;
                }

            }
        }

        protected void gvParent_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Only data rows reach here, since header and footer rows carry no button.
                ImageButton button = (ImageButton)e.Row.Cells[0].FindControl("btnImage");
                button.CommandArgument = e.Row.RowIndex.ToString();
            }
        }

        private DataSet GetData()
        {
            SqlConnection objConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            DataSet ds = new DataSet();

            objConnection.Open();
            try
            {
                SqlCommand objSQLCommand = new SqlCommand();
                objSQLCommand.Connection = objConnection;
                objSQLCommand.CommandText = "SELECT CUSTOMERID,CUSTOMERNAME,CUSTOMERADDRESS,CUSTOMERNUMBER FROM CUSTOMERINFO;SELECT CUSTOMERID,CUSTOMERPANID,CUSTOMERAADHARNO,CUSTOMERBALANCE FROM CUSTOMERDETAIL";
                objSQLCommand.CommandType = CommandType.Text;
                SqlDataAdapter sqlAdapter = new SqlDataAdapter(objSQLCommand);
                // Fill leaves the already open connection open and loads each result set into its
                // own table, named Table and Table1.
                sqlAdapter.Fill(ds);
            }
            finally
            {
                objConnection.Close();
            }
            return ds;
        }
    }
}

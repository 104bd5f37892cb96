import os, re, signal, sqlite3, subprocess, time, urllib.parse, urllib.request
import pytest

URL = 'http://localhost:8080/NewPage.aspx'
ADD, OTHER = 'add-button--thin-line', 'plainicon.com'


@pytest.fixture(scope='module')
def database(tmp_path_factory):
    path = tmp_path_factory.mktemp('data') / 'test.db'
    start = subprocess.Popen(['./start'], env=dict(os.environ, DB=str(path)), start_new_session=True)
    for _ in range(120):
        try:
            urllib.request.urlopen(URL)
            break
        except OSError:
            time.sleep(1)
    yield sqlite3.connect(path, isolation_level=None)
    os.killpg(start.pid, signal.SIGTERM)


def open_page(database, customers, details):
    database.execute('DELETE FROM CUSTOMERINFO')
    database.execute('DELETE FROM CUSTOMERDETAIL')
    database.executemany('INSERT INTO CUSTOMERINFO VALUES (?, ?, ?, ?)', customers)
    database.executemany('INSERT INTO CUSTOMERDETAIL VALUES (?, ?, ?, ?)', details)
    return urllib.request.urlopen(URL).read().decode()


def click(html, row):
    fields = dict(re.findall(r'name="(__\w+)" id="\w+" value="([^"]*)"', html))
    button = re.findall(r'name="([^"]+btnImage)"', html)[row]
    fields.update({button + '.x': 1, button + '.y': 1})
    return urllib.request.urlopen(URL, urllib.parse.urlencode(fields).encode()).read().decode()


CUSTOMERS = [(1, 'Asha', 'Pune', '98200'), (2, 'Ravi', 'Delhi', '98300')]
DETAILS = [(1, 'ABCDE1234F', '123412341234', 1500.5), (2, 'PQRSX9876Z', '999988887777', 20.0)]


def test_view_customers(database):
    html = open_page(database, CUSTOMERS, DETAILS)
    for field in ['<td>1</td>', 'Asha', 'Pune', '98200', '<td>2</td>', 'Ravi', 'Delhi', '98300']:
        assert field in html
    assert html.count(ADD) == 2 and OTHER not in html and 'ABCDE1234F' not in html


def test_expand_and_collapse(database):
    html = click(open_page(database, CUSTOMERS, DETAILS), 0)
    assert html.count(ADD) == 1 and html.count(OTHER) == 1
    assert 'ABCDE1234F' in html and '123412341234' in html and '1500.5' in html
    assert 'PQRSX9876Z' not in html
    html = click(html, 0)
    assert html.count(ADD) == 2 and OTHER not in html and 'ABCDE1234F' not in html


def test_detail_without_customer_does_not_break_page(database):
    html = open_page(database, CUSTOMERS[:1], DETAILS[1:])
    assert 'Asha' in html
    assert 'PQRSX9876Z' not in click(html, 0)

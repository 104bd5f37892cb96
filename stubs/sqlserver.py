"""Stand-in for SQL Server: speaks just enough TDS for SqlClient to log in and run a plain SQL
batch, and hands each statement on to SQLite. Usage: sqlserver.py PORT DATABASE"""
import socketserver, sqlite3, struct, sys


def name(text):
    return bytes([len(text)]) + text.encode('utf-16-le')


def done(status, count):
    return struct.pack('<BHHQ', 0xFD, status, 0xC1, count)


def result(cursor):
    rows = cursor.fetchall()
    columns = list(zip(*rows)) or [()] * len(cursor.description)
    kinds = []
    out = b'\x81' + struct.pack('<H', len(columns))
    for (column, *_), values in zip(cursor.description, columns):
        found = {type(v) for v in values}
        kind = str if str in found else float if float in found else int
        kinds.append(kind)
        info = {int: b'\x26\x08', float: b'\x6d\x08', str: b'\xe7\x40\x1f\x09\x04\xd0\x00\x34'}[kind]
        out += struct.pack('<IH', 0, 1) + info + name(column)
    for row in rows:
        out += b'\xd1'
        for kind, value in zip(kinds, row):
            if value is None:
                out += b'\xff\xff' if kind is str else b'\x00'
            elif kind is str:
                data = str(value).encode('utf-16-le')
                out += struct.pack('<H', len(data)) + data
            else:
                out += b'\x08' + struct.pack('<q' if kind is int else '<d', value)
    return out, len(rows)


class Handler(socketserver.BaseRequestHandler):
    def read(self, size):
        data = b''
        while len(data) < size:
            data += self.request.recv(size - len(data)) or sys.exit()
        return data

    def send(self, data):
        for start in range(0, len(data), 4000):
            chunk = data[start:start + 4000]
            last = start + 4000 >= len(data)
            self.request.sendall(struct.pack('>BBHHBB', 4, last, len(chunk) + 8, 0, 1, 0) + chunk)

    def handle(self):
        while True:
            kind, status, payload = 0, 0, b''
            while not status & 1:
                kind, status, length = struct.unpack('>BBH', self.read(4))
                payload += self.read(length - 4)[4:]
            if kind == 0x12:
                self.send(b'\x00\x00\x0b\x00\x06\x01\x00\x11\x00\x01\xff' + bytes(6) + b'\x02')
            elif kind == 0x10:
                ack = b'\x01\x74\x00\x00\x04' + name('SQLite') + bytes(4)
                self.send(b'\xad' + struct.pack('<H', len(ack)) + ack + done(0, 0))
            elif kind == 1:
                text = payload[struct.unpack('<I', payload[:4])[0]:].decode('utf-16-le')
                statements = [s for s in text.split(';') if s.strip()]
                out = b''
                with sqlite3.connect(sys.argv[2]) as database:
                    for number, statement in enumerate(statements):
                        data, count = result(database.execute(statement))
                        out += data + done(0x10 | (number < len(statements) - 1), count)
                self.send(out or done(0, 0))


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(('localhost', int(sys.argv[1])), Handler).serve_forever()

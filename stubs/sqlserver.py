#!/usr/bin/env python3
# Stand-in for SQL Server (database TracerJobs): speaks TDS 7.4 to SqlClient and runs the
# statements over an SQLite file made from sql/TracerJobs.sql. Python 3 standard library only.
import argparse, datetime, os, re, socketserver, sqlite3, struct

HERE = os.path.dirname(os.path.abspath(__file__))
SCHEMA = os.path.join(HERE, '..', 'sql', 'TracerJobs.sql')
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # SQL_Latin1_General_CP1_CI_AS
DB_PATH = None


def tsql_to_sqlite(sql):
	"""The T-SQL this program sends, as SQLite: top N, getdate(), @@identity, @names."""
	sql = sql.strip().rstrip(';')
	sql = re.sub(r'(?i)getdate\s*\(\s*\)', "(datetime('now','localtime'))", sql)
	sql = re.sub(r'(?i)@@identity', 'last_insert_rowid()', sql)
	sql = re.sub(r'@(\w+)', lambda m: '@' + m.group(1).lower(), sql)
	m = re.match(r'(?is)(select\s+)top\s*\(?\s*(\d+)\s*\)?\s+(.*)', sql)
	if m:
		sql = m.group(1) + m.group(3) + ' limit ' + m.group(2)
	return sql


def ddl_to_sqlite(sql):
	sql = re.sub(r'(?i)\bint\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)', 'integer', sql)
	sql = re.sub(r'(?i)\b(n?(?:var)?char)\s*\(\s*(\d+|max)\s*\)', r'\1 collate nocase', sql)  # CI_AS
	return re.sub(r'(?i)getdate\s*\(\s*\)', "(datetime('now','localtime'))", sql)


def open_db():
	fresh = not os.path.exists(DB_PATH)
	db = sqlite3.connect(DB_PATH, timeout=30, isolation_level=None, check_same_thread=False)
	if fresh:
		with open(SCHEMA, encoding='utf-8') as f:
			db.executescript(ddl_to_sqlite(f.read()))
	return db


# ---- token writers ----
def bvarchar(s):
	return bytes([len(s)]) + s.encode('utf-16-le')


def usvarchar(s):
	return struct.pack('<H', len(s)) + s.encode('utf-16-le')


def done(token, status, count=0, curcmd=0):
	return struct.pack('<BHHQ', token, status, curcmd, count)


def envchange(kind, new, old):
	body = bytes([kind]) + new + old
	return struct.pack('<BH', 0xE3, len(body)) + body


def error(msg, number=50000, cls=16):
	body = struct.pack('<iBB', number, 1, cls) + usvarchar(msg[:2000]) + bvarchar('sql-server.example') + bvarchar('') + struct.pack('<i', 1)
	return struct.pack('<BH', 0xAA, len(body)) + body


def plp(data):
	if data is None:
		return b'\xff' * 8
	return struct.pack('<QI', len(data), len(data)) + data + b'\0\0\0\0' if data else struct.pack('<QI', 0, 0)


def result_set(names, rows):
	"""COLMETADATA and ROW tokens; each column's type is taken from its values (SQLite has no fixed types)."""
	kinds = []
	for i in range(len(names)):
		vals = [type(r[i]) for r in rows if r[i] is not None]
		kinds.append('s' if str in vals or not vals else 'b' if bytes in vals else 'f' if float in vals else 'i')
	out = struct.pack('<BH', 0x81, len(names))
	for name, k in zip(names, kinds):
		info = {'i': b'\x26\x08', 'f': b'\x6D\x08', 's': b'\xE7\xff\xff' + COLLATION, 'b': b'\xA5\xff\xff'}[k]
		out += struct.pack('<IH', 0, 1) + info + bvarchar(name or '')
	for r in rows:
		out += b'\xD1'
		for v, k in zip(r, kinds):
			if k == 'i':
				out += b'\0' if v is None else struct.pack('<Bq', 8, v)
			elif k == 'f':
				out += b'\0' if v is None else struct.pack('<Bd', 8, v)
			elif k == 's':
				out += plp(None if v is None else str(v).encode('utf-16-le'))
			else:
				out += plp(v)
	return out


# ---- RPC parameter reader ----
class Reader:
	def __init__(self, buf, pos=0):
		self.buf, self.pos = buf, pos

	def take(self, n):
		self.pos += n
		return self.buf[self.pos - n:self.pos]

	def unpack(self, fmt):
		return struct.unpack(fmt, self.take(struct.calcsize(fmt)))

	def bvarchar(self):
		return self.take(self.unpack('<B')[0] * 2).decode('utf-16-le')

	def param(self):
		name = self.bvarchar()
		self.take(1)  # status flags
		t = self.unpack('<B')[0]
		if t in (0x26, 0x68, 0x6D, 0x6F):  # INTN, BITN, FLTN, DATETIMN
			self.take(1)
			data = self.take(self.unpack('<B')[0])
			if not data:
				return name, None
			if t == 0x26:
				return name, int.from_bytes(data, 'little', signed=True)
			if t == 0x68:
				return name, int(data[0] != 0)
			if t == 0x6D:
				return name, struct.unpack('<f' if len(data) == 4 else '<d', data)[0]
			if len(data) == 4:
				days, mins = struct.unpack('<HH', data)
				delta = datetime.timedelta(days=days, minutes=mins)
			else:
				days, ticks = struct.unpack('<iI', data)
				delta = datetime.timedelta(days=days, milliseconds=round(ticks * 10 / 3))
			return name, (datetime.datetime(1900, 1, 1) + delta).isoformat(' ')
		if t in (0x6A, 0x6C):  # DECIMALN, NUMERICN
			_, _, scale = self.unpack('<BBB')
			data = self.take(self.unpack('<B')[0])
			if not data:
				return name, None
			mag = int.from_bytes(data[1:], 'little') * (1 if data[0] else -1)
			return name, mag / 10 ** scale if scale else mag
		if t in (0xE7, 0xEF, 0xA7, 0xAF, 0xA5, 0xAD):  # n/var/char, var/binary
			maxlen = self.unpack('<H')[0]
			if t != 0xA5 and t != 0xAD:
				self.take(5)
			if maxlen == 0xFFFF:
				total = self.unpack('<Q')[0]
				if total == 0xFFFFFFFFFFFFFFFF:
					return name, None
				data = b''
				while True:
					n = self.unpack('<I')[0]
					if n == 0:
						break
					data += self.take(n)
			else:
				n = self.unpack('<H')[0]
				if n == 0xFFFF:
					return name, None
				data = self.take(n)
			if t in (0xA5, 0xAD):
				return name, data
			return name, data.decode('utf-16-le' if t in (0xE7, 0xEF) else 'cp1252')
		raise ValueError('parameter %s: TDS type 0x%02X is not supported by this stand-in' % (name, t))


# ---- connection ----
class Client(socketserver.BaseRequestHandler):
	def handle(self):
		self.packet_size, self.packet_id, self.db = 4096, 1, None
		try:
			while True:
				kind, data = self.receive()
				if kind is None:
					break
				self.send(self.dispatch(kind, data))
		except ConnectionError:
			pass
		finally:
			if self.db:
				self.db.close()

	def receive(self):
		kind, data = None, b''
		while True:
			head = self.recv_exact(8)
			if head is None:
				return None, None
			kind, status, length = struct.unpack('>BBH', head[:4])
			data += self.recv_exact(length - 8) or b''
			if status & 1:
				return kind, data

	def recv_exact(self, n):
		buf = b''
		while len(buf) < n:
			chunk = self.request.recv(n - len(buf))
			if not chunk:
				return None
			buf += chunk
		return buf

	def send(self, payload):
		step = self.packet_size - 8
		for i in range(0, max(len(payload), 1), step):
			part = payload[i:i + step]
			last = i + step >= len(payload)
			self.request.sendall(struct.pack('>BBHHBB', 4, 1 if last else 0, len(part) + 8, 0, self.packet_id, 0) + part)
			self.packet_id = (self.packet_id + 1) % 256

	def dispatch(self, kind, data):
		if kind == 0x12:  # PRELOGIN: version, encryption not supported, instance, thread id, MARS off
			opts = [(0, bytes([11, 0, 0, 0, 0, 0])), (1, b'\x02'), (2, b'\x00'), (3, b'\0\0\0\0'), (4, b'\x00')]
			off, head, body = 5 * len(opts) + 1, b'', b''
			for tag, value in opts:
				head += struct.pack('>BHH', tag, off + len(body), len(value))
				body += value
			return head + b'\xff' + body
		if kind == 0x10:  # LOGIN7: any user and password are accepted
			self.packet_size = max(512, struct.unpack_from('<I', data, 8)[0])
			off, n = struct.unpack_from('<HH', data, 68)
			database = data[off:off + 2 * n].decode('utf-16-le') or 'TracerJobs'
			self.db = open_db()
			ack = b'\x01\x74\x00\x00\x04' + bvarchar('Microsoft SQL Server') + bytes([11, 0, 0, 0])
			return (envchange(1, bvarchar(database), bvarchar('master'))
				+ envchange(7, bytes([5]) + COLLATION, b'\0')
				+ struct.pack('<BH', 0xAD, len(ack)) + ack
				+ envchange(4, bvarchar(str(self.packet_size)), bvarchar('4096'))
				+ done(0xFD, 0))
		if kind == 0x06:  # ATTENTION
			return done(0xFD, 0x20)
		if kind not in (0x01, 0x03):
			return error('TDS message type 0x%02X is not supported by this stand-in' % kind) + done(0xFD, 2)
		r = Reader(data, struct.unpack_from('<I', data, 0)[0])  # skip ALL_HEADERS
		if kind == 0x01:  # SQL batch
			tokens, count, select = self.run(data[r.pos:].decode('utf-16-le'), {})
			if tokens.startswith(b'\xAA'):
				return tokens + done(0xFD, 2)
			return tokens + done(0xFD, 0x10, count, 0xC1 if select else 0)
		try:  # RPC: only sp_executesql (id 10, or by name)
			n = r.unpack('<H')[0]
			proc = r.unpack('<H')[0] if n == 0xFFFF else r.take(2 * n).decode('utf-16-le')
			if proc not in (10, 'sp_executesql'):
				raise ValueError('only sp_executesql is supported by this stand-in, not %s' % proc)
			r.take(2)  # option flags
			stmt = r.param()[1]
			params = {}
			if r.pos < len(data):
				r.param()  # the parameter declarations
			while r.pos < len(data):
				name, value = r.param()
				params[name.lstrip('@').lower()] = value
		except (ValueError, struct.error, UnicodeDecodeError) as e:
			return error(str(e)) + done(0xFE, 2)
		tokens, count, select = self.run(stmt, params)
		if tokens.startswith(b'\xAA'):
			return tokens + done(0xFE, 2)
		return tokens + done(0xFF, 0x10, count, 0xC1 if select else 0) + struct.pack('<Bi', 0x79, 0) + done(0xFE, 0)

	def run(self, sql, params):
		"""Runs one statement; returns (tokens, row count, whether it was a select)."""
		try:
			cur = self.db.execute(tsql_to_sqlite(sql), params)
			if cur.description is None:
				return b'', max(cur.rowcount, 0), False
			rows = cur.fetchall()
			return result_set([d[0] for d in cur.description], rows), len(rows), True
		except (sqlite3.Error, ValueError, OverflowError) as e:
			return error(str(e)), 0, False


class Server(socketserver.ThreadingTCPServer):
	allow_reuse_address = True
	daemon_threads = True


if __name__ == '__main__':
	ap = argparse.ArgumentParser(description='SQL Server stand-in (TDS 7.4 over SQLite)')
	ap.add_argument('--port', type=int, default=1433)
	ap.add_argument('--db', default=os.path.join(HERE, 'tracerjobs.db'), help='SQLite file, made from sql/TracerJobs.sql when missing')
	args = ap.parse_args()
	DB_PATH = args.db
	open_db().close()
	server = Server(('127.0.0.1', args.port), Client)
	print('listening on 127.0.0.1:%d, database %s' % (args.port, DB_PATH), flush=True)
	server.serve_forever()

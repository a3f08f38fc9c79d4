#!/usr/bin/env python3
"""Builds the game's data from the text sources in tools/res/ (run once: python3 tools/mkres.py; outputs committed).

res/resources.txt is the one resource table. From it come src/Data/ResourceID.cs (enum value = record index)
and src/Resources/DB/Resource.dat; every file it lists is built and written loose under src/Resources/ or
packed, in table order, into its .res container (Int32 count, then Int32 length + bytes per file).
Sources: res/tables.txt (every *.dat table), res/scripts.txt, res/maps.txt, res/anime.txt, res/text.txt.
Values in sources may name enum members of the game (TextC.Menu_001, ResourceID.Player_dat, ItemType.Drug).
Byte order is little-endian; strings in tables are Int16 byte count + UTF-8.
"""
import gzip, os, re, struct, sys, zlib

TOOLS = os.path.dirname(os.path.abspath(__file__))
RES = os.path.join(TOOLS, 'res')
SRC = os.path.normpath(os.path.join(TOOLS, '..', 'src'))
OUT = os.path.join(SRC, 'Resources')
ENUM_FILE = os.path.join(SRC, 'Data', 'ResourceID.cs')
MAGIC = b'JVDB'

def fail(msg):
	sys.exit('mkres: ' + msg)

def source_lines(name):
	"""Yields (lineno, text) of a source file, comments (#) and blank lines dropped, '\\' joins lines."""
	buf, start = '', 0
	for no, ln in enumerate(open(os.path.join(RES, name), encoding='utf-8'), 1):
		ln = strip_comment(ln).rstrip()
		if not buf:
			start = no
		if ln.endswith('\\'):
			buf += ln[:-1] + ' '
			continue
		buf += ln
		if buf.strip():
			yield start, buf.strip()
		buf = ''

def strip_comment(ln):
	out, q = '', False
	for c in ln:
		if c == '"':
			q = not q
		if c == '#' and not q:
			break
		out += c
	return out

def tokens(s):
	return re.findall(r'"(?:[^"\\]|\\.)*"|\S+', s)

# ---------------------------------------------------------------- enums of the game (src/**/*.cs)

ENUMS = {}

def load_enums():
	for root, _, files in os.walk(SRC):
		for f in files:
			if f.endswith('.cs') and os.path.join(root, f) != ENUM_FILE:
				text = open(os.path.join(root, f), encoding='utf-8-sig').read()
				text = re.sub(r'//[^\n]*|/\*.*?\*/', '', text, flags=re.S)
				for m in re.finditer(r'\benum\s+(\w+)\s*(?::\s*\w+\s*)?\{([^}]*)\}', text):
					members, v = {}, -1
					for item in m.group(2).split(','):
						item = re.sub(r'\[[^\]]*\]', '', item).strip()
						if not item:
							continue
						name, _, expr = item.partition('=')
						expr = expr.strip()
						if expr:
							try:
								v = eval(re.sub(r'\b[A-Za-z_]\w*\b', lambda w: str(members.get(w.group(), 'X')), expr.replace('(int)', '')))
							except Exception:
								continue  # a value the tool does not need
						else:
							v += 1
						members[name.strip()] = v
					ENUMS.setdefault(m.group(1), members)

def value(tok):
	"""A source token: number, true/false, Enum.Member or "string"."""
	if tok.startswith('"'):
		return bytes(tok[1:-1], 'utf-8').decode('unicode_escape').encode('latin-1').decode('utf-8')
	if tok in ('true', 'false'):
		return tok == 'true'
	if re.match(r'^-?(0x[0-9a-fA-F]+|\d+)$', tok):
		return int(tok, 0)
	e, _, m = tok.partition('.')
	if e in ENUMS and m in ENUMS[e]:
		return ENUMS[e][m]
	fail('unknown value ' + tok)

# ---------------------------------------------------------------- binary packing

FMT = {'i8': '<b', 'u8': '<B', 'i16': '<h', 'u16': '<H', 'i32': '<i', 'u32': '<I', 'bool': '<?'}

def utf8(s, width='<h'):
	b = s.encode('utf-8')
	return struct.pack(width, len(b)) + b

def pack(kind, v):
	if kind == 'str':
		return utf8(v if isinstance(v, str) else str(v))
	if kind == 'str8':
		return utf8(v, '<B')
	return struct.pack(FMT[kind], v)

def expand(layout, heads):
	"""'i16 (i32 i16)*$1 str' -> flat list of kinds; $k is the k-th head value."""
	out, toks = [], re.findall(r'\(|\)\*\S+|[^\s()]+', layout)
	stack = [out]
	for t in toks:
		if t == '(':
			stack.append([])
		elif t.startswith(')*'):
			grp = stack.pop()
			stack[-1].extend(grp * count(t[2:], heads))
		else:
			k, _, n = t.partition('*')
			stack[-1].extend([k] * (count(n, heads) if n else 1))
	return out

def count(n, heads):
	return heads[int(n[1:]) - 1] if n.startswith('$') else int(n)

# ---------------------------------------------------------------- tables.txt: every *.dat table

def build_tables():
	"""[path] sections; ': heads | row layout' line; rows. Output: JVDB, Int32 rows, heads, rows."""
	tables, cur = {}, None
	for no, ln in source_lines('tables.txt'):
		if ln.startswith('['):
			cur = tables[ln[1:-1]] = {'heads': [], 'layout': None, 'rows': []}
		elif ln.startswith(':'):
			head, _, row = ln[1:].rpartition('|')
			cur['heads'] = [h.split('=') for h in head.split()]
			cur['layout'] = expand(row, [int(h[1]) for h in cur['heads'] if len(h) == 2])
		else:
			toks = tokens(ln)
			# "23* row": 23 rows; a value written "X+" counts up by one from row to row
			times = int(toks.pop(0)[:-1]) if re.match(r'^\d+\*$', toks[0]) else 1
			vals = [value(t[:-1] if t.endswith('+') and t != '+' else t) for t in toks]
			if len(vals) != len(cur['layout']):
				fail('tables.txt:%d: %d values, layout wants %d' % (no, len(vals), len(cur['layout'])))
			for n in range(times):
				cur['rows'].append([v + n if t.endswith('+') and t != '+' else v for v, t in zip(vals, toks)])
	out = {}
	for path, t in tables.items():
		raw = t['heads'] == [['raw']]  # ": raw | layout": one record, no header (effect files)
		b = bytearray(b'' if raw else MAGIC + struct.pack('<i', len(t['rows'])))
		for k, v in [] if raw else t['heads']:
			b += pack(k, int(v))
		for r in t['rows']:
			for k, v in zip(t['layout'], r):
				b += pack(k, v)
		out[path] = bytes(b)
	return out

# ---------------------------------------------------------------- text tables and glyph lists

TEXTS = {'TextC': 'text', 'TextD': 'textDungeon', 'TextEC': 'textEventCommon', 'TextE1': 'textEvent1', 'TextSR': 'textStaffroll'}
GLYPHS = set(chr(c) for c in range(0x20, 0x7F))

def build_texts():
	"""DB/{E,J}<table>.dat: JVDB, Int32 count, one string per key in key order. The text is the key's
	name unless text.txt gives one (choices split at \\n, {0} where the code formats)."""
	given = {}
	for no, ln in source_lines('text.txt'):
		key, _, text = ln.partition(' ')
		given[key] = value(text.strip())
	out = {}
	for enum, name in TEXTS.items():
		keys = sorted((v, k) for k, v in ENUMS[enum].items() if k != 'Max')
		if [v for v, _ in keys] != list(range(len(keys))):
			fail(enum + ' keys are not 0..n-1')
		texts = [given.pop(enum + '.' + k, k) for _, k in keys]
		GLYPHS.update(''.join(texts))
		data = MAGIC + struct.pack('<i', len(texts)) + b''.join(utf8(t) for t in texts)
		out['DB/E%s.dat' % name] = out['DB/J%s.dat' % name] = data
	if given:
		fail('text.txt: unknown keys ' + ', '.join(given))
	return out

def build_glyphs():
	"""ELang.txt / JLang.txt: every character the font draws (texts, script strings, ASCII)."""
	chars = ''.join(sorted(c for c in GLYPHS if c >= ' ')).encode('utf-8')
	return {'ELang.txt': chars, 'JLang.txt': chars}

# ---------------------------------------------------------------- scripts.txt: the script compiler

SEM = {'System': 1, 'Func': 2, 'Check': 3, 'Constant': 4, 'Flag': 5, 'Number': 7, 'String': 8, 'Name': 10}
OPS = {'&&': 0, '||': 1, '==': 2, '<=': 3, '>=': 4, '!=': 5, '<': 6, '>': 7, '=': 8, '+': 9, '-': 10,
	'*': 11, '/': 12, '(': 13, ')': 14}

def script_token(t, strings):
	"""One source word -> (semantics, value)."""
	if t in OPS:
		return SEM['Check'], OPS[t]
	if t in ('if', 'label', 'goto'):
		return SEM['System'], {'if': 0, 'label': 1, 'goto': 2}[t]
	if t in ENUMS['Function']:
		return SEM['Func'], ENUMS['Function'][t]
	if t in ENUMS['Constant']:
		return SEM['Constant'], ENUMS['Constant'][t]
	if t.startswith('$'):  # $Flag_Opening or $48: a scenario flag
		return SEM['Flag'], int(t[1:]) if t[1:].isdigit() else ENUMS['ScenarioFlagID'][t[1:]]
	if t == '@hero':  # the player's name (TextEtcID.HeroName)
		return SEM['Name'], 0
	if t.startswith('"'):
		text = value(t)
		GLYPHS.update(text)
		if text not in strings:
			strings.append(text)
		return SEM['String'], strings.index(text)
	return SEM['Number'], value(t)

def compile_script(lines):
	"""Header: 8 bytes "JVSCRIPT", u16 lines, u8 pool size, u8 string count, u32 pool offset,
	u32 line offset. Pool: i16 values, then strings (u8 length + UTF-8). Line: u8 n, i8 Stack
	(-1 alone, N = first of N lines run together), n x (u8 semantics, u8 pool index).
	A source line starting with '+' runs together with the line before it."""
	pool, strings, code, starts = [], [], [], []
	for ln in lines:
		if ln.startswith('+'):
			starts[-1][1] += 1
			ln = ln[1:].strip()
		else:
			starts.append([len(code), 1])
		toks = []
		for t in tokens(ln):
			sem, v = script_token(t, strings)
			if v not in pool:
				pool.append(v)
			toks.append((sem, pool.index(v)))
		if len(toks) >= 15 or len(pool) > 255:
			fail('script line too long or pool full: ' + ln)
		code.append(toks)
	stack = [-1] * len(code)
	for first, n in starts:
		if n > 1:
			stack[first] = n
	body = b''.join(struct.pack('<Bb', len(t), st) + b''.join(struct.pack('<BB', *p) for p in t) for t, st in zip(code, stack))
	pos1 = 20
	pool_b = b''.join(struct.pack('<h', v) for v in pool) + b''.join(utf8(x, '<B') for x in strings)
	return b'JVSCRIPT' + struct.pack('<HBBII', len(code), len(pool), len(strings), pos1, pos1 + len(pool_b)) + pool_b + body

def build_scripts(recs):
	"""[ResourceID name ...] sections: one script, compiled to the path of each named record."""
	path = {n: p for _, n, p, _, _ in recs}
	out, names, lines = {}, None, []
	def flush():
		if names:
			data = compile_script(lines)
			for n in names:
				out[path[n]] = data
	for no, ln in source_lines('scripts.txt'):
		if ln.startswith('['):
			flush()
			names, lines = ln[1:-1].split(), []
		else:
			lines.append(ln)
	flush()
	return out

# ---------------------------------------------------------------- anime.txt: Bae animations (text, see src/BaeData.cs)

def build_anime(recs):
	"""[path path ...] sections: the lines that follow are the .bab text of every named file."""
	out, names = {}, []
	for no, ln in source_lines('anime.txt'):
		if ln.startswith('['):
			names = ln[1:-1].split()
			for n in names:
				out[n] = b''
		else:
			for n in names:
				out[n] += ln.encode('utf-8') + b'\n'
	return out

# ---------------------------------------------------------------- maps.txt: town maps (format: src/MapChip.cs, src/Alvanix/rlLib/PackageData.cs)

EVENTS = {'npc': ('NPC', 'NPCharacterID'), 'object': ('Object', 'MapObjectID'), 'step': ('FootEvent', 'MapEventID'),
	'front': ('FrontEvent', 'MapEventID'), 'exit': ('Exit', 'PlaceID'), 'entrance': ('Entrance', None), 'effect': ('Effect', 'EffectID')}

def runs(cells):
	"""Run-length pairs: u8 value+1 (0 = empty), u8 count."""
	out, i = b'', 0
	while i < len(cells):
		j = i
		while j < len(cells) and cells[j] == cells[i] and j - i < 255:
			j += 1
		out += struct.pack('<BB', cells[i] + 1, j - i)
		i = j
	return out

def build_maps(map_dat):
	"""[PlaceID] sections in Map.dat row 0 order: grid rows of '.' (floor) and 'x' (wall), then events:
	npc x y NPCharacterID | object x y MapObjectID | step/front x y MapEventID | exit x y PlaceID entrance
	| entrance x y no | effect x y EffectID dx dy. One chip set: chip 0 floor, chip 1 wall (sheet 0 cells 0, 1)."""
	maps, cur = [], None
	for no, ln in source_lines('maps.txt'):
		if ln.startswith('['):
			cur = {'place': value('PlaceID.' + ln[1:-1]), 'grid': [], 'events': b'', 'n': 0}
			maps.append(cur)
		elif set(ln) <= set('.x'):
			cur['grid'].append(ln)
		else:
			t = ln.split()
			kind, enum = EVENTS[t[0]]
			p = [value(enum + '.' + t[3]) if enum else int(t[3])] + [int(x) for x in t[4:]]
			if kind == 'Effect':
				p[0] += 1
			p += [0] * (3 - len(p))
			cur['events'] += struct.pack('<HHBBBBB', int(t[1]), int(t[2]), ENUMS['MapEventType'][kind], 0, *p)
			cur['n'] += 1
	n = struct.unpack_from('<h', map_dat, 8)[0]
	if [m['place'] for m in maps] != list(map_dat[11:11 + n]):
		fail('maps.txt places are not in database/Map.dat order')
	entries = []
	for m in maps:
		w, h = len(m['grid'][0]), len(m['grid'])
		cells = ''.join(m['grid'])
		draw = runs([1 if c == 'x' else 0 for c in cells])
		wall = runs([0 if c == 'x' else -1 for c in cells])
		entries.append(b'\0\0' + struct.pack('<HHB', w, h, 1) + bytes([0] + [255] * 7) + draw
			+ bytes([255] * 3) + bytes([0, 255]) + wall + bytes([m['n']]) + m['events'])
	head = bytes([1, 1]) + struct.pack('<H', 2) + bytes([0, 0, 0, 1]) + b'\0'
	mpk = struct.pack('<i', len(entries)) + b''.join(struct.pack('<i', len(e)) + e for e in entries)
	return {'Map/mef/_map.head': head, 'Map/mef/_map_01.mpk': mpk}

# ---------------------------------------------------------------- blank images, silent sounds

def png(w, h):
	def chunk(t, d):
		return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d))
	raw = b''.join(b'\0' + bytes(w * 4) for _ in range(h))
	return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0))
		+ chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))

def jpg(w, h):
	"""Grey baseline JPEG: one-symbol Huffman tables, every 8x8 block = DC 0 + EOB = two 0 bits."""
	seg = lambda m, d: struct.pack('>BBH', 0xFF, m, len(d) + 2) + d
	dqt = seg(0xDB, b'\0' + bytes([1] * 64))
	sof = seg(0xC0, struct.pack('>BHHB', 8, h, w, 1) + b'\x01\x11\x00')
	dht = seg(0xC4, b'\x00' + b'\x01' + bytes(15) + b'\x00' + b'\x10' + b'\x01' + bytes(15) + b'\x00')
	sos = seg(0xDA, b'\x01\x01\x00\x00\x3f\x00')
	bits = ((w + 7) // 8) * ((h + 7) // 8) * 2
	data = bytes(bits // 8) + (bytes([0xFF >> (bits % 8)]) if bits % 8 else b'')
	return b'\xFF\xD8' + dqt + sof + dht + sos + data + b'\xFF\xD9'

def wav():
	pcm = bytes(2 * 441)  # 10 ms of 16-bit mono silence at 44.1 kHz
	fmt = struct.pack('<HHIIHH', 1, 1, 44100, 88200, 2, 16)
	return b'RIFF' + struct.pack('<I', 36 + len(pcm)) + b'WAVEfmt ' + struct.pack('<I', 16) + fmt + b'data' + struct.pack('<I', len(pcm)) + pcm

def mp3():
	"""Four silent MPEG-1 layer III frames (128 kbit/s, 44.1 kHz, 417 bytes each)."""
	return (b'\xFF\xFB\x90\x64' + bytes(413)) * 4

# ---------------------------------------------------------------- resources.txt

GZIP = set()

def read_table():
	"""Returns [(index, enum-name|None, path, container|None, args)] from resources.txt."""
	recs, i = [], 0
	for no, ln in source_lines('resources.txt'):
		t = ln.split()
		if t[0] == '%gzip':
			GZIP.update(t[1:])
			continue
		if t[0].startswith('@'):
			n = int(t[0][1:])
			if n < i:
				fail('resources.txt:%d: @%d goes backwards' % (no, n))
			i = n
			continue
		recs.append((i, None if t[0] == '-' else t[0], t[1], None if t[2] == '-' else t[2], t[3:]))
		i += 1
	return recs

def gen_enum(recs):
	lines = ['// GENERATED by tools/mkres.py from tools/res/resources.txt: do not edit.',
		'// Value = record index in Resources/DB/Resource.dat.',
		'namespace JaldaVel.Data', '{', '\tpublic enum ResourceID', '\t{', '\t\t__NONE__ = -1,']
	lines += ['\t\t%s = %d,' % (n, i) for i, n, _, _, _ in recs if n]
	lines += ['\t}', '}', '']
	with open(ENUM_FILE, 'w', encoding='utf-8', newline='\n') as f:
		f.write('\n'.join(lines))
	ENUMS['ResourceID'] = dict([(n, i) for i, n, _, _, _ in recs if n] + [('__NONE__', -1)])

def gen_resource_dat(recs):
	"""Record: UTF8 Name, UTF8 BindName, Bool Compress, Int32 BindType (0 loose, 1 in a container)."""
	by = {r[0]: r for r in recs}
	out = bytearray(MAGIC + struct.pack('<i', recs[-1][0] + 1))
	for i in range(recs[-1][0] + 1):
		_, _, path, bind, _ = by.get(i, (i, None, '', None, []))
		out += utf8(path) + utf8(bind or '') + struct.pack('<?i', bind in GZIP, 1 if bind else 0)
	return bytes(out)

def write(path, data):
	full = os.path.join(OUT, path)
	os.makedirs(os.path.dirname(full), exist_ok=True)
	with open(full, 'wb') as f:
		f.write(data)

def main():
	load_enums()
	recs = read_table()
	gen_enum(recs)
	made = {'DB/Resource.dat': gen_resource_dat(recs)}
	made.update(build_tables())
	made.update(build_texts())
	made.update(build_scripts(recs))
	made.update(build_anime(recs))
	made.update(build_maps(made['database/Map.dat']))
	made.update(build_glyphs())
	for enum, folder, ext, data in (('BgmID', 'BGM', 'mp3', mp3()), ('SeID', 'SE', 'wav', wav()), ('JingleID', 'Jingle', 'wav', wav())):
		made.update(('%s/%s.%s' % (folder, k, ext), data) for k in ENUMS[enum] if k != 'Max')
	containers = {}
	for i, name, path, bind, args in recs:
		if args and args[0] in ('png', 'jpg'):
			w, h = map(int, args[1].split('x'))
			made[path] = png(w, h) if args[0] == 'png' else jpg(w, h)
		elif path.endswith('.wav'):
			made[path] = wav()
		elif path.endswith('.mp3'):
			made[path] = mp3()
		if path not in made:
			fail('nothing builds %s (record %d)' % (path, i))
		if bind:
			containers.setdefault(bind, []).append(made.pop(path))
		else:
			write(path, made.pop(path))
	for bind, files in containers.items():
		data = struct.pack('<i', len(files)) + b''.join(struct.pack('<i', len(f)) + f for f in files)
		write(bind, gzip.compress(data, 9, mtime=0) if bind in GZIP else data)
	for path, data in made.items():  # built but not in resources.txt: loose files read by path
		write(path, data)

if __name__ == '__main__':
	main()

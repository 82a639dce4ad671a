#!/usr/bin/env python3
"""Stand-in for the RS485 RFID reader antennas (a device) that RFID_RS485 talks to.

It opens a pseudo-terminal, links the slave to a path (default /dev/ttyUSB0, so that
SerialPort.GetPortNames lists it), keeps the slave open, and answers each command frame the
program sends from the tags listed in a tag file, one tag a line:

    <antenna address> <tag class> <ID as 16 hex digits> [ext=HHHH] [d<N>=HHHH,HHHH,...]

A line holding only an address declares an antenna with no tags; '#' starts a comment.
A line '<antenna address> quiet-next' makes that antenna leave next-batch requests unanswered,
as a reader that stops answering after its first scan reply.
Antenna addresses not named in the file stay silent. Mono needs stubs/ptyioctl.so preloaded
to open a pseudo-terminal as a serial port.

Usage: rs485_reader.py TAGFILE [PATH]
"""
import os
import pty
import signal
import sys
import tty

CMD, ACK, NAK, CR = 0x01, 0x06, 0x15, 0x0D
START = (CMD, ACK, NAK)
MAX_DATA = 128          # RFID_RS485's packet data buffer
SCAN, NEXT, GET_DATA = 0x42, 0x43, 0x44


def enc(value):
    return 0x40 | (value & 0x3F)


def dec(byte):
    return byte & 0x3F


def running_sums(data):
    lo = hi = 0
    for byte in data:
        lo = (lo + byte) % 255
        hi = (hi + lo) % 255
    return lo, hi


def make_frame(msg_type, dest, src, num, data):
    body = bytes([msg_type, enc(dest), enc(src), enc(num)]) + data
    lo, hi = running_sums(body)
    chk_lo = 255 - (lo + hi) % 255
    chk_hi = 255 - (lo + chk_lo) % 255
    return body + bytes([enc(chk_lo), enc((chk_lo >> 6) | (chk_hi << 2)), enc(chk_hi >> 4), CR])


def check_ok(frame):
    body, chk = frame[:-3], frame[-3:]
    lo = (dec(chk[0]) | (dec(chk[1]) << 6)) & 0xFF
    hi = ((dec(chk[1]) >> 2) | (dec(chk[2]) << 4)) & 0xFF
    return running_sums(body + bytes([lo, hi])) == (0, 0)


def read_tag_file(path):
    antennas, quiet_next = {}, set()
    with open(path) as tag_file:
        for line in tag_file:
            fields = line.split('#', 1)[0].split()
            if not fields:
                continue
            tags = antennas.setdefault(int(fields[0]), [])
            if len(fields) == 1:
                continue
            if fields[1] == 'quiet-next':
                quiet_next.add(int(fields[0]))
                continue
            tag = {'class': int(fields[1]), 'id': bytes.fromhex(fields[2]), 'ext': None, 'data': {}}
            for field in fields[3:]:
                key, value = field.split('=', 1)
                if key == 'ext':
                    tag['ext'] = int(value, 16)
                else:
                    tag['data'][int(key[1:])] = [int(word, 16) for word in value.split(',')]
            tags.append(tag)
    return antennas, quiet_next


def matches(tag, tag_class, use_mask, mask_bits, mask):
    if tag['class'] != tag_class:
        return False
    if not use_mask or mask_bits == 0:
        return True
    id_bits = len(tag['id']) * 8
    if mask_bits > id_bits:
        return False
    tag_value = int.from_bytes(tag['id'], 'big') >> (id_bits - mask_bits)
    return tag_value == int.from_bytes(mask, 'big') >> (len(mask) * 8 - mask_bits)


def read_mask(data, offset):
    mask_bits = int(data[offset:offset + 2], 16)
    mask_len = (mask_bits + 7) // 8
    return mask_bits, bytes.fromhex(data[offset + 2:offset + 2 + 2 * mask_len].decode())


class Reader:
    def __init__(self, antennas, quiet_next):
        self.antennas = antennas
        self.quiet_next = quiet_next
        self.pending = {}       # antenna address -> tag records not yet sent

    def batch(self, address):
        records = self.pending.get(address, [])
        data = bytes([enc(len(records))])
        sent = 0
        while sent < len(records) and len(data) + len(records[sent]) <= MAX_DATA:
            data += records[sent]
            sent += 1
        self.pending[address] = records[sent:]
        return data

    def answer(self, address, data):
        """Returns (message type, reply data) for one command's data."""
        tags = self.antennas[address]
        if data[:1] == bytes([SCAN]) and len(data) >= 5:
            params = dec(data[4])
            use_mask, want_ext = bool(params & 0x08), bool(params & 0x10)
            mask_bits, mask = read_mask(data, 5) if use_mask else (0, b'')
            records = []
            for tag in tags:
                if matches(tag, dec(data[2]), use_mask, mask_bits, mask):
                    ext = want_ext and tag['ext'] is not None
                    record = bytes([enc(tag['class']), enc(len(tag['id']) | (0x10 if ext else 0))])
                    if ext:
                        record += b'%04X' % tag['ext']
                    records.append(record + tag['id'].hex().upper().encode())
            self.pending[address] = records
            return ACK, self.batch(address)
        if data[:1] == bytes([NEXT]):
            return ACK, self.batch(address)
        if data[:1] == bytes([GET_DATA]) and len(data) >= 6:
            dataset = dec(data[5])
            use_mask = bool(dec(data[4]) & 0x08)
            mask_bits, mask = read_mask(data, 6) if use_mask else (0, b'')
            for tag in tags:
                if matches(tag, dec(data[2]), use_mask, mask_bits, mask):
                    words = tag['data'].get(dataset, [])
                    return ACK, bytes([enc(dataset)]) + b''.join(b'%04X' % word for word in words)
        return NAK, b''

    def handle(self, frame):
        if len(frame) < 7 or frame[0] != CMD or not check_ok(frame):
            return None
        dest, src, num = dec(frame[1]), dec(frame[2]), dec(frame[3])
        if dest not in self.antennas or (dest in self.quiet_next and frame[4] == NEXT):
            return None
        msg_type, data = self.answer(dest, frame[4:-3])
        return make_frame(msg_type, src, dest, num, data)


def main():
    if len(sys.argv) not in (2, 3):
        sys.exit(__doc__)
    link = sys.argv[2] if len(sys.argv) == 3 else '/dev/ttyUSB0'
    reader = Reader(*read_tag_file(sys.argv[1]))
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.islink(link):
        os.unlink(link)
    os.symlink(os.ttyname(slave), link)

    def stop(signum, frame):
        os.unlink(link)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    print('RS485 reader stand-in on %s, antennas %s' % (link, sorted(reader.antennas)), flush=True)

    frame = None
    while True:
        for byte in os.read(master, 4096):
            if byte in START:
                frame = bytearray([byte])
            elif frame is not None and byte == CR:
                reply = reader.handle(bytes(frame))
                if reply:
                    os.write(master, reply)
                frame = None
            elif frame is not None:
                frame.append(byte)


if __name__ == '__main__':
    main()

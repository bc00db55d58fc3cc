#!/usr/bin/env python3
# 替身（stand-in）：安装包下载服务器。真实的下载服务器这里无法取得。
# 把给定的两个文件夹打成 ZipExtractor 读取的安装包格式（见 ZipExtractor.unzip_ 的注释：
# 每个文件项 deflate 压缩，带 MD5 和修改时间），然后在 127.0.0.1 上按 src/setup/setup.manifest.cfg
# 里的地址提供下载：第一个文件夹是基础安装包（opensxzurl、opensxzurlalt），
# 第二个是应用安装包（appxzurl、appxzurlalt）。
# 用法：python3 stubs/pkgserver.py <基础包文件夹> <应用包文件夹>
import hashlib
import os
import struct
import sys
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit


def pack(folder):
    out = bytearray(b'\xe1')
    for root, _, files in os.walk(folder):
        for f in sorted(files):
            full = os.path.join(root, f)
            name = os.path.relpath(full, folder).replace(os.sep, '/').encode('utf-8')
            if len(name) > 127:
                raise ValueError('file name longer than 127 bytes: ' + full)
            data = open(full, 'rb').read()
            c = zlib.compressobj(9, zlib.DEFLATED, -15)
            z = c.compress(data) + c.flush()
            out += b'\xa5' + bytes([len(name)]) + name + struct.pack('<ii', len(data), len(z)) + z
            out += hashlib.md5(data).digest() + struct.pack('<i', int(os.path.getmtime(full)))
    return bytes(out + b'\x5a')


def main():
    if len(sys.argv) != 3:
        sys.exit('usage: pkgserver.py <base folder> <app folder>')
    cfg = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'src', 'setup', 'setup.manifest.cfg')
    manifest = dict(line.split('=', 1) for line in open(cfg, encoding='utf-8', newline='').read().split('\r\n') if line)
    base, app = pack(sys.argv[1]), pack(sys.argv[2])
    packages = {}
    for key, data in (('opensxzurl', base), ('opensxzurlalt', base), ('appxzurl', app), ('appxzurlalt', app)):
        url = urlsplit(manifest[key])
        packages[url.path] = data
        port = url.port

    class Handler(BaseHTTPRequestHandler):
        def do_GET(self):
            data = packages.get(self.path)
            if data is None:
                self.send_error(404)
                return
            self.send_response(200)
            self.send_header('Content-Type', 'application/octet-stream')
            self.send_header('Content-Length', str(len(data)))
            self.end_headers()
            self.wfile.write(data)

    print('serving %s on 127.0.0.1:%d' % (', '.join(sorted(packages)), port), flush=True)
    ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()


if __name__ == '__main__':
    main()

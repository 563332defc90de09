"""Stands in for the update server: serves a folder by SFTP on 127.0.0.1 port 2222 to one user.
Usage: /usr/bin/python3 stubs/sftp_server.py FOLDER USERNAME PASSWORD"""
import asyncio
import sys

import asyncssh

folder, username, password = sys.argv[1:4]


class Server(asyncssh.SSHServer):
    def begin_auth(self, name):
        return True

    def password_auth_supported(self):
        return True

    def validate_password(self, name, given):
        return (name, given) == (username, password)


async def main():
    await asyncssh.listen('127.0.0.1', 2222, reuse_address=True, server_factory=Server,
                          server_host_keys=[asyncssh.generate_private_key('ssh-ed25519')],
                          sftp_factory=lambda chan: asyncssh.SFTPServer(chan, chroot=folder))
    await asyncio.Future()

asyncio.run(main())

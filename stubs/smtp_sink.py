# Stand-in handler for the tests' SMTP server: Debian's python3-aiosmtpd serves SMTP, this class writes
# each received message, decoded, as a text file into FOLDER. Started by the mail tests as
#   PYTHONPATH=<dir of this file> /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:PORT -c smtp_sink.TextSink FOLDER
import os
import uuid
from email import message_from_bytes, policy


class TextSink:
    def __init__(self, folder):
        self.folder = folder
        os.makedirs(folder, exist_ok=True)

    @classmethod
    def from_cli(cls, parser, folder):
        return cls(folder)

    async def handle_DATA(self, server, session, envelope):
        msg = message_from_bytes(envelope.content, policy=policy.default)
        body = msg.get_body(("html", "plain"))
        lines = ["MAIL FROM: " + envelope.mail_from, "RCPT TO: " + ", ".join(envelope.rcpt_tos)]
        lines += ["%s: %s" % (name, msg[name]) for name in ("From", "To", "Cc", "Subject") if msg[name] is not None]
        lines += ["Content-Type: " + body.get_content_type(), "", body.get_content()]
        name = os.path.join(self.folder, uuid.uuid4().hex)
        with open(name + ".tmp", "w", encoding="utf-8") as f:
            f.write("\n".join(lines))
        os.rename(name + ".tmp", name + ".txt")
        return "250 OK"

#!/bin/bash
# Starts the local stand-in for Zoho's IMAP server (Debian's Dovecot, see dovecot.conf) with a fresh,
# seeded mailbox: backup@zoho.com / quaderio-demo, folders INBOX, Work, Work/Projects and Archive.
# Its certificate, for 127.0.0.1 and localhost, is made here and added to the machine's trust store.
set -e
here=$(cd "$(dirname "$0")" && pwd)
state=/var/lib/quaderio-imap
user=backup@zoho.com
doveadm -c "$here/dovecot.conf" stop 2>/dev/null || true
rm -rf "$state"
mkdir -p "$state/state" "$state/mail"
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=QuadeRio IMAP stand-in $(date +%s%N)" \
  -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -addext "basicConstraints=critical,CA:TRUE" \
  -keyout "$state/key.pem" -out "$state/cert.pem" 2>/dev/null
cp "$state/cert.pem" /usr/local/share/ca-certificates/quaderio-imap.crt
# A new subject each time: the Mono store files certificates by subject and would keep the old one.
update-ca-certificates >/dev/null 2>&1
echo "$user:{PLAIN}quaderio-demo" > "$state/passwd"
chown -R mail:mail "$state/mail"
dovecot -c "$here/dovecot.conf"
for folder in Work Work/Projects Archive; do
  doveadm -c "$here/dovecot.conf" mailbox create -u "$user" "$folder"
done
seed() {
  printf 'From: %s\r\nTo: %s\r\nSubject: %s\r\nDate: %s\r\nMessage-ID: <%s@quaderio.test>\r\n%b' \
    "$2" "$user" "$3" "$4" "$RANDOM$RANDOM" "$5" | doveadm -c "$here/dovecot.conf" save -u "$user" -m "$1"
}
plain='MIME-Version: 1.0\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n'
seed INBOX "Ann Lee <ann@example.com>" "Welcome to Zoho" "Mon, 2 Mar 2026 09:15:00 +0000" "${plain}Hello and welcome.\r\n"
seed INBOX "Bob Ray <bob@example.com>" "Lunch: Friday?" "Tue, 3 Mar 2026 12:30:00 +0000" \
  "MIME-Version: 1.0\r\nContent-Type: text/html; charset=utf-8\r\n\r\n<html><body><p>Lunch on <b>Friday</b>?</p></body></html>\r\n"
seed Work "Cleo Park <cleo@example.com>" "Quarterly report" "Wed, 4 Mar 2026 16:45:00 +0000" \
  "MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/html; charset=utf-8\r\n\r\n<p>The report is attached.</p>\r\n--b1\r\nContent-Type: text/plain; name=\"report.txt\"\r\nContent-Disposition: attachment; filename=\"report.txt\"\r\n\r\nRevenue went up.\r\n--b1--\r\n"
seed Work/Projects "Dan Moss <dan@example.com>" "Project plan" "Thu, 5 Mar 2026 08:00:00 +0000" "${plain}From the plan: step one.\r\n"
seed Archive "Eve Tan <eve@example.com>" "Old news" "Fri, 6 Mar 2026 10:00:00 +0000" "${plain}Archived.\r\n"

#!/usr/bin/env bash
# Starts the SFTP server that stands for Velvirex's: Debian's openssh-server on 127.0.0.1:2222,
# with the user of src/Velvirex.Settings.Json and its Inbox/ and Outbox/ folders.
# A second call leaves a running server alone. Both print the fingerprint of the server's host key,
# the HostKeyFingerprint that the plug-in trusts.
set -euo pipefail
user=velvirex
pass=velvirex-sftp
port=2222
dir=/etc/ssh/velvirex
if [ ! -x /usr/sbin/sshd ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y openssh-server
fi
id "$user" >/dev/null 2>&1 || useradd -m -s /bin/bash "$user"
echo "$user:$pass" | chpasswd
install -d -o "$user" -g "$user" "/home/$user/Inbox" "/home/$user/Outbox"
mkdir -p "$dir" /run/sshd
[ -f "$dir/host_ed25519_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$dir/host_ed25519_key"
echo "Host key fingerprint: $(ssh-keygen -lf "$dir/host_ed25519_key.pub" | cut -d' ' -f2)"
if [ -f "$dir/sshd.pid" ] && kill -0 "$(cat "$dir/sshd.pid")" 2>/dev/null; then
  echo "SFTP server already running on 127.0.0.1:$port"
  exit 0
fi
cat > "$dir/sshd_config" <<CONF
ListenAddress 127.0.0.1
Port $port
HostKey $dir/host_ed25519_key
PidFile $dir/sshd.pid
PasswordAuthentication yes
KbdInteractiveAuthentication no
UsePAM no
AllowUsers $user
Subsystem sftp internal-sftp
CONF
/usr/sbin/sshd -f "$dir/sshd_config"
echo "SFTP server started on 127.0.0.1:$port"

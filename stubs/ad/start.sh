#!/usr/bin/env bash
# Stand-in for the customer's Active Directory: a Samba AD domain controller (Debian's samba,
# samba-ad-dc) for corp.example.com (NetBIOS CORP), serving LDAP on 127.0.0.1 only.
# The first run provisions the domain and its sample accounts into $AD_STATE; a run while samba
# already serves changes nothing.
set -e
AD_STATE=${AD_STATE:-/var/lib/directoryupdate-ad}
conf=$AD_STATE/etc/smb.conf

if [ ! -f "$AD_STATE/provisioned" ]; then
  rm -rf "$AD_STATE"; mkdir -p "$AD_STATE"
  samba-tool domain provision --use-rfc2307 --dns-backend=NONE --server-role=dc \
    --realm=CORP.EXAMPLE.COM --domain=CORP --host-name=dc1 --option="netbios name = DC1" \
    --adminpass='Admin#2026pw' --targetdir="$AD_STATE" \
    --option="interfaces = 127.0.0.1" --option="bind interfaces only = yes" >"$AD_STATE/provision.log" 2>&1
  # Lets the site bind with a plain user name and password, as it does against AD without TLS.
  sed -i 's/^\[global\]$/&\n\tldap server require strong auth = no/' "$conf"
  tool() { samba-tool "$@" -s "$conf" >>"$AD_STATE/provision.log" 2>&1; }
  # The service account that the site uses, allowed to change other users' details.
  tool user create svc-dirupdate 'Service#2026pw' --given-name=Directory --surname=Service
  tool group addmembers "Account Operators" svc-dirupdate
  # A user with details to update.
  tool user create jdoe --use-username-as-cn 'User#2026pw' --given-name=Jane --surname=Doe --initials=J \
    --mail-address=jdoe@corp.example.com --job-title=Engineer --department=Sales \
    --physical-delivery-office="Building A" --telephone-number="555-0100"
  # A user in no administrative group.
  tool user create plain 'Plain#2026pw' --given-name=Paul --surname=Plain
  ldbmodify -H "$AD_STATE/private/sam.ldb" >>"$AD_STATE/provision.log" <<LDIF 2>&1
dn: CN=jdoe,CN=Users,DC=corp,DC=example,DC=com
changetype: modify
replace: displayName
displayName: Jane Doe
-
replace: l
l: Oslo
-
replace: c
c: NO
LDIF
  touch "$AD_STATE/provisioned"
fi

if ! ldapsearch -x -H ldap://127.0.0.1 -s base -b "" >/dev/null 2>&1; then
  nohup samba -i -M single -s "$conf" --option="server services = ldap" >"$AD_STATE/samba.log" 2>&1 &
  for i in $(seq 60); do
    ldapsearch -x -H ldap://127.0.0.1 -s base -b "" >/dev/null 2>&1 && break
    sleep 1
  done
fi
echo "Active Directory (Samba) serves ldap://127.0.0.1 for corp.example.com"

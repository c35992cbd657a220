#!/bin/bash
# Starts the Active Directory stand-in (OpenLDAP slapd) on ldap://127.0.0.1:3389/ in the foreground.
# The database is run/ldap/db under the repository root; when it is empty, base.ldif is loaded first.
set -e
cd "$(dirname "$0")/../.."
mkdir -p run/ldap/db
if [ -z "$(ls -A run/ldap/db)" ]; then
	slapadd -f stubs/ldap/slapd.conf -l stubs/ldap/base.ldif
fi
exec slapd -f stubs/ldap/slapd.conf -h ldap://127.0.0.1:3389/ -d 0

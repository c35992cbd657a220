#!/bin/bash
# Builds everything, starts the stand-ins and both programs, runs the tests, and stops what it started.
cd "$(dirname "$0")"
dotnet build Backend.slnx -v q -nologo || exit 1
rm -rf run; mkdir run
./start.sh > run/start.log 2>&1 &
START=$!
dotnet run --no-build --project src/WebApplication > run/api.log 2>&1 &
API=$!
for url in http://127.0.0.1:8080/WebService1.asmx http://127.0.0.1:5080/api/Services/Hello; do
  for i in $(seq 120); do curl -sf -o /dev/null -m 60 "$url" && break; sleep 1; done
done
dotnet test tests --no-build 2>&1 | tee run/test.log
STATUS=${PIPESTATUS[0]}
kill $API; kill $START; wait
exit $STATUS

#!/usr/bin/env bash
# Tests both jobs over HTTP through the server that ./run.sh starts, with the ACS stand-in stubs/acs.py on its default port.
set -u
cd "$(dirname "$0")"
acs_log=$(mktemp)
./run.sh &
service=$!
python3 stubs/acs.py > "$acs_log" &
acs=$!
trap 'kill $service $acs 2>/dev/null; wait; rm -f "$acs_log"' EXIT
url=http://127.0.0.1:8090/api/AzureAssetsDataProviderServices/acs/access
for i in $(seq 180)
do
    curl -sf -o /dev/null "$url?error=ready" || { kill -0 $service && sleep 1 && continue; }
    break
done

passed=0
failed=0
check()
{
    if [[ $3 == *"window.opener.postMessage($2, '/')"* ]]
    then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAIL: $1: expected $2, got: $3"
    fi
}
b64() { printf '%s' "$1" | base64 -w0 | tr '+/' '-_' | tr -d '='; }
jwt="$(b64 '{"alg":"none","typ":"JWT"}').$(b64 '{"enterpriseid":"t-42","enterprisename":"Acme Ltd"}')."

check "error from ACS" "{status:'ERROR',message:'An error occured while trying to access ACS: it\u0027s denied'}" \
    "$(curl -s "$url?error=it%27s%20denied")"
check "empty token" "{status:'ERROR',message:'Login credentials are not set. Please contact an administrator.'}" \
    "$(curl -s "$url?access_token=")"
check "unreadable token" "{status:'ERROR',message:'Login credentials are invalid. Please contact an administrator.'}" \
    "$(curl -s "$url?access_token=garbage")"
page=$(curl -s -H "Referer: http://127.0.0.1:8091/" "$url?access_token=$jwt")
token=$(sed -n 's/^registered enterprise=t-42 name=Azure Assets Data Provider (Acme Ltd) strategy=6 token=//p' "$acs_log")
check "registration at the Referer's ACS" "{status:'OK',token:'$token',tenantId:'t-42'}" "$page"
failed_page="{status:'ERROR',message:'Failed registering ACS Connector. Please contact an administrator.'}"
check "Referer naming an ACS server not in AcsUrls" "$failed_page" \
    "$(curl -s -H "Referer: http://localhost:8091/" "$url?access_token=$jwt")"
no_tenant="$(b64 '{"alg":"none"}').$(b64 '{"enterpriseid":"","enterprisename":"Acme Ltd"}')."
check "registration refused (no enterprise id, the ACS answers 404, not 201)" "$failed_page" \
    "$(curl -s -H "Referer: http://127.0.0.1:8091/" "$url?access_token=$no_tenant")"

echo "$passed passed, $failed failed"
[ $failed -eq 0 ]

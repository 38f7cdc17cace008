// Runs dynalite, a DynamoDB server, on 127.0.0.1 (port: first argument, default 4567) and creates the
// game's table from src/DDBHelper/Table.json; prints "ready" once the table is there.
var http = require('http'), fs = require('fs'), path = require('path')
var port = +process.argv[2] || 4567
var schema = fs.readFileSync(path.join(__dirname, '../src/DDBHelper/Table.json'))
require('dynalite')({ createTableMs: 0 }).listen(port, '127.0.0.1', function () {
  var date = new Date().toISOString().replace(/[-:]|\.\d+/g, '')
  // dynalite checks the form of the signature, not its value.
  var req = http.request({ host: '127.0.0.1', port: port, method: 'POST', headers: {
    'content-type': 'application/x-amz-json-1.0',
    'x-amz-target': 'DynamoDB_20120810.CreateTable',
    'x-amz-date': date,
    authorization: 'AWS4-HMAC-SHA256 Credential=local/' + date.slice(0, 8) + '/us-east-2/dynamodb/aws4_request, SignedHeaders=host, Signature=0',
  } }, function (res) {
    var body = ''
    res.on('data', function (d) { body += d })
    res.on('end', function () { console.log(res.statusCode == 200 ? 'ready http://127.0.0.1:' + port + '/' : body) })
  })
  req.end(schema)
})

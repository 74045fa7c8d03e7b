// Stand-in for the store's mail server, which can't be had here: SMTP on 127.0.0.1 with STARTTLS
// (a self-signed certificate for localhost, made at start and written as PEM), AUTH for the one
// account it is given only, each message it receives stored as a file and its subject printed.
// Usage: MailServer PORT DIRECTORY USER PASSWORD
using System.Buffers;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;

var (port, directory) = (int.Parse(args[0]), args[1]);
Directory.CreateDirectory(directory);
using var key = RSA.Create(2048);
var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var names = new SubjectAlternativeNameBuilder();
names.AddDnsName("localhost");
request.CertificateExtensions.Add(names.Build());
var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
File.WriteAllText(Path.Combine(directory, "localhost.pem"), certificate.ExportCertificatePem());

var options = new SmtpServerOptionsBuilder()
	.ServerName("localhost")
	.Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).Certificate(certificate).AuthenticationRequired())
	.Build();
var services = new SmtpServer.ComponentModel.ServiceProvider();
services.Add(new Store(directory));
services.Add(new Account(args[2], args[3]));
Console.WriteLine($"mail server on 127.0.0.1:{port}, messages in {directory}");
await new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);

class Store(string directory) : MessageStore
{
	int count;

	public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
	{
		var text = Encoding.UTF8.GetString(buffer.ToArray());
		await File.WriteAllTextAsync(Path.Combine(directory, $"{DateTime.Now:yyyyMMddHHmmss}-{Interlocked.Increment(ref count)}.eml"), text, cancellationToken);
		var headers = text.Split("\r\n\r\n")[0].Replace("\r\n ", " ").Replace("\r\n\t", " ").Split("\r\n");
		Console.WriteLine("mail received: " + headers.FirstOrDefault(h => h.StartsWith("Subject:"))?[8..].Trim());
		return SmtpResponse.Ok;
	}
}

class Account(string account, string secret) : UserAuthenticator
{
	public override Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken cancellationToken) =>
		Task.FromResult(user == account && password == secret);
}

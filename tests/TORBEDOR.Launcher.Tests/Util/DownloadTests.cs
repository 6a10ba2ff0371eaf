/*
 * Tests downloading and MD5-checking a file over HTTP from a local file server that each test
 * instance starts on the loopback address. The constructor fills 1 MiB with seeded random bytes,
 * writes them and an empty JSON data file into a served folder, starts the server and keeps its
 * base URL; Dispose stops the server and deletes the temp root. Each test builds a DownloadUtil on
 * the target folder, with either no proxy or a WebProxy, and checks the saved file, the progress
 * reports, cancellation, failure and the checksum check. The proxy test answers through a
 * TcpListener of its own instead of the file server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LicenseServer;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.Exceptions;
using Xunit;

namespace TORBEDOR.Launcher.Tests.Util
{
    /// <summary>
    /// DownloadUtil and FileCheckSumValidation against the LicenseServer stand-in's file server on 127.0.0.1.
    /// </summary>
    public class DownloadTests : IDisposable
    {
        /// <summary>
        /// 1024 * 1024 = 1,048,576 bytes; the progress test expects more than two reports while
        /// this file downloads.
        /// </summary>
        private readonly byte[] _content = new byte[1024 * 1024];
        private readonly LicenseServerHost _server;
        private readonly string _baseUrl;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "DownloadTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _targetDir;

        public DownloadTests()
        {
            // Seed 5 gives the same bytes on every run, so any failure can be repeated.
            new Random(5).NextBytes(_content);
            _targetDir = Path.Combine(_root, "target");
            Directory.CreateDirectory(Path.Combine(_root, "served"));
            File.WriteAllBytes(Path.Combine(_root, "served", "file.bin"), _content);
            // The server's data file is written under its default name as an empty JSON object.
            File.WriteAllText(Path.Combine(_root, "served", LicenseServerHost.DefaultDataFileName), "{}");
            _server = new LicenseServerHost(Path.Combine(_root, "served"));
            _server.Start();
            // URLs are built by appending the file name straight to this base.
            _baseUrl = _server.BaseUrl;
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void Download_SavesTheFileWithProgress_ItsMd5IsValid()
        {
            // Progress arrives as byte-sized percentages; the last report must be exactly 100.
            var progress = new List<byte>();
            var downloadUtil = new DownloadUtil(_targetDir, null);

            var file = downloadUtil.DownloadFile(new Uri(_baseUrl + "file.bin"), "file.bin", progress.Add, CancellationToken.None);

            Assert.Equal(_content, File.ReadAllBytes(file.FullName));
            Assert.Equal(100, progress[progress.Count - 1]);
            Assert.True(progress.Count > 2);
            Assert.True(downloadUtil.FileExists("file.bin"));
            Assert.Equal(file.FullName, downloadUtil.GetExistingFileInfo("file.bin").FullName);
            // The hash is passed in lowercase here, while the missing-file case below passes the
            // uppercase form that Md5 returns.
            Assert.True(new FileCheckSumValidation().CheckMd5Hash(file.FullName, Md5(_content).ToLowerInvariant()));
        }

        [Fact]
        public void Download_GoesThroughTheGivenProxy()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint for
            // the WebProxy.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // Serves one connection: it keeps the request line, reads the headers up to the blank
            // line, replies 200 with the 5-byte body "proxy", and returns the request line.
            var requestLine = Task.Run(() =>
            {
                using (var client = proxy.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var first = reader.ReadLine();
                    // ReadLine gives an empty string at the blank line that ends the headers, or
                    // null if the client closes; either one ends the loop.
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }

                    // Content-Length 5 matches "proxy", and Connection: close ends the exchange
                    // after it.
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 5\r\nConnection: close\r\n\r\nproxy");
                    stream.Write(answer, 0, answer.Length);
                    return first;
                }
            });
            var webProxy = new WebProxy($"http://127.0.0.1:{((IPEndPoint)proxy.LocalEndpoint).Port}/");

            // loopback is never proxied, so the target is a name that only the proxy answers for
            var file = new DownloadUtil(_targetDir, webProxy).DownloadFile(new Uri("http://products.invalid/file.bin"), "file.bin", null, CancellationToken.None);

            Assert.Equal("proxy", File.ReadAllText(file.FullName));
            // A request sent through a proxy carries the absolute URL in its request line, so this
            // shows the download went through the proxy.
            Assert.StartsWith("GET http://products.invalid/file.bin", requestLine.Result);
            proxy.Stop();
        }

        [Fact]
        public void Download_Cancelled_GivesNullAndLeavesNoFile()
        {
            var cancellation = new CancellationTokenSource();
            var downloadUtil = new DownloadUtil(_targetDir, null);

            // The callback cancels on the first report above zero, so the download is stopped
            // partway.
            var file = downloadUtil.DownloadFile(new Uri(_baseUrl + "file.bin"), "file.bin", value =>
            {
                if (value > 0)
                {
                    cancellation.Cancel();
                }
            }, cancellation.Token);

            // Cancellation gives null instead of throwing, and no file is left under the name.
            Assert.Null(file);
            Assert.False(downloadUtil.FileExists("file.bin"));
            Assert.Null(downloadUtil.GetExistingFileInfo("file.bin"));
        }

        [Fact]
        public void Download_Failed_ThrowsDownloadException()
        {
            var downloadUtil = new DownloadUtil(_targetDir, null);

            // A name the server doesn't serve ends in a DownloadException, with no file left
            // behind.
            Assert.Throws<DownloadException>(() => downloadUtil.DownloadFile(new Uri(_baseUrl + "missing.bin"), "missing.bin", null, CancellationToken.None));
            Assert.False(downloadUtil.FileExists("missing.bin"));
        }

        /// <summary>
        /// Both cases expect false: the first checks the existing file against the given string,
        /// the second checks a file that doesn't exist against the content's real hash.
        /// </summary>
        [Theory]
        [InlineData("file.bin", "00000000000000000000000000000000")]
        [InlineData("missing.bin", null)]
        public void CheckSum_BadOrMissingFile_IsInvalid(string name, string md5)
        {
            // The file is written directly rather than downloaded, so only CheckMd5Hash is under
            // test.
            Directory.CreateDirectory(_targetDir);
            File.WriteAllBytes(Path.Combine(_targetDir, "file.bin"), _content);

            Assert.False(new FileCheckSumValidation().CheckMd5Hash(Path.Combine(_targetDir, name), md5 ?? Md5(_content)));
        }

        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                // BitConverter gives uppercase pairs such as "AB-CD"; removing the dashes leaves
                // 32 hex characters.
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty);
            }
        }
    }
}

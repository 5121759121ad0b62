// Stand-in for the three country lookup services (api.wipmania.com, ipinfo.io, api.ipstack.com),
// which can't be reached from here. The game's WebClient reaches it as its HTTP proxy. It looks the
// caller's address up in a table file (lines "ADDRESS COUNTRY", read anew for each request; XX for
// an address not in it) and answers in the form of the service that was asked.
// Arguments: port, table file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GeoIp
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("GeoIp listening on " + Start(int.Parse(args[0]), args[1]).LocalEndpoint);
            Thread.Sleep(Timeout.Infinite);
        }

        public static TcpListener Start(int port, string table)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                    Answer(listener.AcceptTcpClient(), table);
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(TcpClient client, string table)
        {
            using (client)
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream);
                    // A proxy's request line carries the whole address: GET http://host/path HTTP/1.1
                    var host = new Uri(reader.ReadLine().Split(' ')[1]).Host;
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }

                    var address = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                    var country = File.ReadLines(table).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        .Where(p => p.Length == 2 && p[0] == address).Select(p => p[1]).FirstOrDefault() ?? "XX";
                    var body = host switch
                    {
                        "api.wipmania.com" => address + "<br>" + country + "<br>",
                        "ipinfo.io" => country + "\n",
                        "api.ipstack.com" => "<result><country_code>" + country + "</country_code></result>",
                        _ => null
                    };
                    var content = Encoding.UTF8.GetBytes(body ?? "unknown service");
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + (body == null ? "404 Not Found" : "200 OK")
                        + "\r\nContent-Type: text/plain\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n"));
                    stream.Write(content);
                }
                catch (Exception e)
                {
                    Console.WriteLine("GeoIp: " + e.Message);
                }
        }
    }
}

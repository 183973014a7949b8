/*
 * Tests Email.SendEmail against a small SMTP server the test runs itself on loopback port 2525.
 * Receive runs on a separate task, accepts one connection, answers each command and records every
 * line the client sends. The test then checks that the transcript contains the recipient, the
 * subject and the program's sender address. The configured mail server therefore has to point at
 * this port.
 */
using EvlaFen.Common;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace EvlaFen.Tests
{
  public class EmailTests
  {
    [Fact]
    public void SendEmailDeliversToTheConfiguredServer()
    {
      // The listener is started before sending, so the client's connection is not refused.
      var listener = new TcpListener(IPAddress.Loopback, 2525);
      listener.Start();
      try
      {
        Task<string> received = Task.Run(() => Receive(listener));
        Email.SendEmail("user@example.org", "Risultati", "<b>Rischio accettabile</b>", "user", "password");
        // Result blocks until the session ends, either on QUIT or when the client closes the
        // connection.
        string message = received.Result;
        Assert.Contains("RCPT TO:<user@example.org>", message);
        Assert.Contains("Subject: Risultati", message);
        Assert.Contains("program@example.org", message);
      }
      finally
      {
        // Stopping in finally frees the port, even when an assertion fails.
        listener.Stop();
      }
    }

    /// <summary>
    /// A minimal SMTP receiver: answers one session and returns what the client sent.
    /// </summary>
    private static string Receive(TcpListener listener)
    {
      var text = new StringBuilder();
      using (TcpClient client = listener.AcceptTcpClient())
      using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
      using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
      {
        // SMTP clients wait for this greeting before sending any command.
        writer.WriteLine("220 localhost");
        string line;
        bool data = false;
        while ((line = reader.ReadLine()) != null)
        {
          text.AppendLine(line);
          // Inside DATA, body lines are only recorded until the lone "." that ends the message.
          if (data)
          {
            if (line == ".") { data = false; writer.WriteLine("250 queued"); }
            continue;
          }
          string command = line.ToUpperInvariant();
          // Commands are compared in upper case; any command other than DATA and QUIT gets a plain
          // 250 reply.
          if (command.StartsWith("DATA")) { data = true; writer.WriteLine("354 go on"); }
          else if (command.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
          else writer.WriteLine("250 ok");
        }
      }
      return text.ToString();
    }
  }
}

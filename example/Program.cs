/*
 * Parses an address, port, user name and password from the command line, builds a command for that
 * server with a progress handler that prints percentages, and prints a summary line.
 */
using System;
using CQLClient;

// Usage: Example.exe ADDRESS PORT USERNAME PASSWORD
class Program : CommandProgressHandler {
    public void OnProgress(int _progress) {
        Console.WriteLine("progress: " + _progress + "%");
    }

    static void Main(string[] args) {
        // Needs all four arguments, and int.Parse throws if the port is not an integer.
        var server = new Server { ipaddress = args[0], port = int.Parse(args[1]), username = args[2], password = args[3] };
        var command = new Command(server);
        command.SetProgressHandler(new Program());
        Console.WriteLine("server " + server.username + "@" + server.ipaddress + ":" + server.port + ", with a command and its progress handler");
    }
}

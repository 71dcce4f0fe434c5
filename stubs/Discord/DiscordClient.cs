// Stand-in for the Discord service and its 0.9 client library (see README.md): Connect signs in with
// any token and reads a one-server chat from standard input; all the bot does is printed to standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Discord
{
    public enum LogSeverity { Debug }

    public enum TokenType { Bot }

    public class LogMessageEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class MessageEventArgs : EventArgs
    {
        public Message Message { get; internal set; }
        public Channel Channel => Message.Channel;
        public User User => Message.User;
    }

    public class DiscordConfigBuilder
    {
        /// <summary>
        /// LogLevel is never read in this stub, so every log line reaches LogHandler whatever level
        /// is set, unlike the library, which filters by it.
        /// </summary>
        public LogSeverity LogLevel { get; set; }
        public EventHandler<LogMessageEventArgs> LogHandler { get; set; }
    }

    public class DiscordClient
    {
        private readonly DiscordConfigBuilder config = new DiscordConfigBuilder();
        private readonly List<object> services = new List<object>();
        private readonly Server server = new Server(Console.Out);
        private Thread reader;

        public event EventHandler<MessageEventArgs> MessageReceived;

        public DiscordClient(Action<DiscordConfigBuilder> configure)
        {
            configure(config);
        }

        public T GetService<T>() => services.OfType<T>().FirstOrDefault();

        internal void AddService(object service) => services.Add(service);

        internal void Log(string message) => config.LogHandler?.Invoke(this, new LogMessageEventArgs { Message = message });

        /// <summary>
        /// The token and its type are ignored in this stub, so any value connects; the real client
        /// signs in to Discord with them and fails on a bad token.
        /// </summary>
        public Task Connect(string token, TokenType type)
        {
            var input = Console.In;
            Log("Connected");
            reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    Read(line);
                }
            });
            reader.Start();
            return Task.CompletedTask;
        }

        public void ExecuteAndWait(Func<Task> run)
        {
            run().Wait();
            reader?.Join();
            Log("Disconnected");
        }

        // role NAME | user ID NAME | grant ID ROLE | #CHANNEL ID TEXT
        private void Read(string line)
        {
            if (line.StartsWith("role "))
            {
                server.AddRole(line.Substring(5));
                return;
            }
            var word = line.Split(new[] { ' ' }, 3);
            ulong id;
            if (word.Length < 3 || !ulong.TryParse(word[1], out id))
                Log($"Unreadable line: {line}");
            else if (word[0] == "user")
                server.AddUser(id, word[2]);
            else if (server.GetUser(id) == null)
                Log($"No member with id {id}: {line}");
            else if (word[0] == "grant")
                server.GetUser(id).AddRoles(server.FindRoles(word[2]).ToArray());
            else if (word[0].StartsWith("#"))
                MessageReceived?.Invoke(this, new MessageEventArgs { Message = server.GetChannel(word[0].Substring(1)).Add(server.GetUser(id), word[2]) });
            else
                Log($"Unreadable line: {line}");
        }
    }
}

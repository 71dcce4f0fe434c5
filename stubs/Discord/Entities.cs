// Stand-in for the Discord service's server, channels, members, roles and messages (see README.md).
// What the bot changes is printed to standard output, a line each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Discord
{
    public class Role
    {
        internal readonly string Name;

        internal Role(string name)
        {
            Name = name;
        }
    }

    public class User
    {
        private readonly Server server;
        private readonly List<Role> roles = new List<Role>();

        public string Name { get; }
        public ulong Id { get; }
        public string Mention => $"<@{Id}>";

        internal User(Server server, ulong id, string name)
        {
            this.server = server;
            Id = id;
            Name = name;
        }

        public bool HasRole(Role role)
        {
            lock (server.Lock)
                return roles.Contains(role);
        }

        /// <summary>
        /// This stub checks no permission: any role is added and printed, while the service refuses
        /// role changes the bot is not allowed to make.
        /// </summary>
        public Task AddRoles(params Role[] added)
        {
            lock (server.Lock)
                foreach (var role in added)
                {
                    roles.Add(role);
                    server.Print($"{role.Name} given to {Name}");
                }
            return Task.CompletedTask;
        }
    }

    public class Message
    {
        internal readonly Channel Channel;

        public string Text { get; private set; }
        public User User { get; }

        internal Message(Channel channel, User user, string text)
        {
            Channel = channel;
            User = user;
            Text = text;
        }

        public Task Delete()
        {
            Channel.Remove(this);
            return Task.CompletedTask;
        }

        public Task Edit(string text)
        {
            lock (Channel.Server.Lock)
            {
                Text = text;
                Channel.Server.Print($"#{Channel.Name} edited {User.Name}: {Text}");
            }
            return Task.CompletedTask;
        }
    }

    public class Channel
    {
        internal readonly Server Server;
        private readonly List<Message> messages = new List<Message>();

        public string Name { get; }
        public IEnumerable<User> Users => Server.Users;

        internal Channel(Server server, string name)
        {
            Server = server;
            Name = name;
        }

        internal Message Add(User user, string text)
        {
            var message = new Message(this, user, text);
            lock (Server.Lock)
                messages.Add(message);
            return message;
        }

        private Task<Message> Post(string text, string kind)
        {
            lock (Server.Lock)
            {
                Server.Print($"#{Name} {Server.Bot.Name}{kind}: {text}");
                return Task.FromResult(Add(Server.Bot, text));
            }
        }

        public Task<Message> SendMessage(string text) => Post(text, "");

        public Task<Message> SendTTSMessage(string text) => Post(text, " (tts)");

        /// <summary>
        /// Unlike the library, which uploads the file to the channel, this stub posts a text line
        /// giving the path and size, and throws FileNotFoundException when the path does not exist.
        /// </summary>
        public Task<Message> SendFile(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("No such file", path);
            return Post($"[file {path}, {File.ReadAllBytes(path).Length} bytes]", "");
        }

        public Task<Message[]> DownloadMessages(int count)
        {
            lock (Server.Lock)
                return Task.FromResult(Enumerable.Reverse(messages).Take(count).ToArray());
        }

        public Task DeleteMessages(Message[] toDelete)
        {
            foreach (var message in toDelete)
                Remove(message);
            return Task.CompletedTask;
        }

        internal void Remove(Message message)
        {
            lock (Server.Lock)
                if (messages.Remove(message))
                    Server.Print($"#{Name} deleted {message.User.Name}: {message.Text}");
        }
    }

    public class Server
    {
        internal readonly object Lock = new object();
        internal readonly User Bot;
        private readonly TextWriter output;
        private readonly List<User> users = new List<User>();
        private readonly List<Role> roles = new List<Role>();
        private readonly Dictionary<string, Channel> channels = new Dictionary<string, Channel>();

        internal Server(TextWriter output)
        {
            this.output = output;
            // This stub fixes the bot's account as id 1 named Bot, so its Mention is <@1>; the
            // real client takes both from the account that the token signs in as.
            Bot = new User(this, 1, "Bot");
        }

        internal IEnumerable<User> Users
        {
            get
            {
                lock (Lock)
                    return users.Concat(new[] { Bot }).ToArray();
            }
        }

        internal void Print(string line) => output.WriteLine(line);

        public IEnumerable<User> FindUsers(string name)
        {
            lock (Lock)
                return users.Where(user => string.Equals(user.Name, name, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        public IEnumerable<Role> FindRoles(string name)
        {
            lock (Lock)
                return roles.Where(role => role.Name == name).ToArray();
        }

        internal User GetUser(ulong id)
        {
            lock (Lock)
                return users.FirstOrDefault(user => user.Id == id);
        }

        internal void AddUser(ulong id, string name)
        {
            lock (Lock)
                users.Add(new User(this, id, name));
        }

        internal void AddRole(string name)
        {
            lock (Lock)
                roles.Add(new Role(name));
        }

        internal Channel GetChannel(string name)
        {
            lock (Lock)
            {
                if (!channels.ContainsKey(name))
                    channels[name] = new Channel(this, name);
                return channels[name];
            }
        }
    }
}

// Stand-in for the 0.9 client library's command service (see README.md): runs the command named by a
// posted message's first word after the prefix char or the bot's mention.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Discord.Commands
{
    public enum ParameterType { Required, Multiple }

    public class CommandServiceConfigBuilder
    {
        public char PrefixChar { get; set; }
        public bool AllowMentionPrefix { get; set; }
    }

    public static class CommandExtensions
    {
        public static void UsingCommands(this DiscordClient client, Action<CommandServiceConfigBuilder> configure)
        {
            var config = new CommandServiceConfigBuilder();
            configure(config);
            client.AddService(new CommandService(client, config));
        }
    }

    public class CommandEventArgs : EventArgs
    {
        public Message Message { get; internal set; }
        public Channel Channel => Message.Channel;
        public User User => Message.User;
        public Server Server => Message.Channel.Server;
        public string[] Args { get; internal set; }
    }

    public class CommandBuilder
    {
        internal readonly List<ParameterType> Parameters = new List<ParameterType>();
        internal Func<CommandEventArgs, Task> Handler;

        /// <summary>
        /// The name is dropped in this stub, so a handler can read its arguments only by position
        /// from Args; in the 0.9 library the name also lets a handler fetch its argument with
        /// GetArg.
        /// </summary>
        public CommandBuilder Parameter(string name, ParameterType type = ParameterType.Required)
        {
            Parameters.Add(type);
            return this;
        }

        public void Do(Func<CommandEventArgs, Task> handler) => Handler = handler;
    }

    public class CommandService
    {
        private readonly Dictionary<string, CommandBuilder> commands = new Dictionary<string, CommandBuilder>(StringComparer.OrdinalIgnoreCase);
        private readonly DiscordClient client;
        private readonly CommandServiceConfigBuilder config;

        internal CommandService(DiscordClient client, CommandServiceConfigBuilder config)
        {
            this.client = client;
            this.config = config;
            client.MessageReceived += (sender, e) => Run(e.Message);
        }

        public CommandBuilder CreateCommand(string name) => commands[name] = new CommandBuilder();

        private void Run(Message message)
        {
            string text = message.Text, mention = message.Channel.Server.Bot.Mention + " ";
            if (text.Length > 0 && text[0] == config.PrefixChar)
                text = text.Substring(1);
            else if (config.AllowMentionPrefix && text.StartsWith(mention))
                text = text.Substring(mention.Length);
            else
                return;
            // Words split at spaces; a double-quoted part stays one word.
            var words = Regex.Matches(text, "\"([^\"]*)\"|\\S+").Cast<Match>()
                .Select(match => match.Groups[1].Success ? match.Groups[1].Value : match.Value).ToArray();
            CommandBuilder command;
            if (words.Length == 0 || !commands.TryGetValue(words[0], out command) || command.Handler == null)
                return;
            var args = words.Skip(1).ToArray();
            int required = command.Parameters.Count(type => type == ParameterType.Required);
            if (args.Length < required || (args.Length > required && !command.Parameters.Contains(ParameterType.Multiple)))
            {
                client.Log($"{words[0]}: wrong number of arguments in \"{message.Text}\"");
                return;
            }
            command.Handler(new CommandEventArgs { Message = message, Args = args })
                .ContinueWith(task => client.Log($"{words[0]} failed: {task.Exception.InnerException.Message}"), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

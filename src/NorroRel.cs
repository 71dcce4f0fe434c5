/*
 * Builds and runs the chat bot. The Bot constructor creates the Discord client, installs the '/'
 * command service, attaches MattaBot, subscribes a message handler and registers the commands,
 * then connects. Every incoming message passes through three checks in order, while each command
 * routes to a private method that replies in the channel, often as text-to-speech. Admin rights
 * come from a fixed id list. Several commands share state: the say-logging flag, the jail list,
 * the delete cooldown flag and the static vote reminder run counter.
 */
using System;
using Discord;
using Discord.Audio;
using Discord.Commands;
using System.Threading.Tasks;
using System.Security.Principal;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorroRel
{
    /// <summary>
    /// Record of one jailed user, holding the time argument parsed as a float and the type text
    /// exactly as given to the Jail command.
    /// </summary>
    class JailKey
    {
        public User User;
        public float TimeLeft;
        public string Type;
    }
    class Bot
    {
      /// <summary>
      /// When true, Say prefixes the spoken text with the caller's name; only ToggleSayLogging
      /// changes it, and it starts off.
      /// </summary>
      private bool DoLogSayCommands = false;
        public Discord.DiscordClient Discord;
        private MattaBot Matta;
        private Discord.Audio.AudioService audclient;

        /// <summary>
        /// Lowercases the text and reports whether any listed phrase occurs as a substring, so
        /// matches inside longer words count too: "Quilt" matches "quil". The loop keeps going
        /// after a hit, but the result does not change.
        /// </summary>
        private bool ContainsBannedName(string Text)
        {
            var SetOfPhrases = new string[] { "quill", "quil", "lliuq", "q u i l l", "marsh", "q**ll" };
            bool Flag = false;
            foreach(var Phrase in SetOfPhrases)
            {
                if (Text.ToLower().Contains(Phrase))
                {
                    Flag = true;
                }
            }
            return Flag;
        }

        private static readonly string[] Admins =
        {
            "crumb baron",
            "Captain Toast"
        };
        private static readonly long[] AdminIDS =
        {
            123456789012345678
        };

        /// <summary>
        /// Admin status depends only on the id being in AdminIDS; the Admins name list is not
        /// consulted. The ulong id is cast to long to compare with the stored values.
        /// </summary>
        private bool isAdmin(ulong Id)
        {
            return AdminIDS.Contains((long)Id);
        }

        private static readonly string[] HooplaQuotes =
        {
            "Think's QuadBoosted \n Dildo of the fucking!\n The s's of through\n -Ghandi Hoopla",
            "From are to nerf \n the bad and true\n to the and.and\n -Ghandi Hoopla",
            "@QuadBoosted Foul foul \n the sinned is sin of foul\n -Ghandi Hoopla",
            "an returned returned and...\n a returned stavedinto the have,\nhave! and again.\n -Ghandi Hoopla",
            "An question my and...\nA So into the question, but! and again.\n -Ghandi Hoopla",
            "Memes do not belong in the mind, but everywhere my friend, we must accept that, and move onward.\n-Ghandi Hoopla Moments before Ban"
        };

        /// <summary>
        /// Filled by JailCommand with one entry for each role it grants.
        /// </summary>
        private List<JailKey> Jail = new List<JailKey>();
        

        private const int VoteReminderInterval = 1000 * 60 * 15; //15 minutes, or 900000

        private static Random Rand = new Random();

        public Bot()
        {
            // Debug level sends client log messages, debug ones included, to Log, which writes
            // them to the console.
            Discord = new DiscordClient(x =>
            {
                x.LogLevel = LogSeverity.Debug;
                x.LogHandler = Log;
            });
            // Must run before MattaBot is created, because MattaBot fetches this service to add
            // its own command. Commands start with '/' or with a mention of the bot.
            Discord.UsingCommands(x =>
            {
                x.PrefixChar = '/';
                x.AllowMentionPrefix = true;
            });

            Matta = new MattaBot(this);

            // The three handlers run one after another for every message, commands included.
            // FilterChat may delete the message, but DoctorHooplaChat still runs afterwards on the
            // same event data.
            Discord.MessageReceived += async (s, e) =>
            {
                await OnChat(s,e);
                await FilterChat(e);
                await DoctorHooplaChat(s, e);
            };

            var commands = Discord.GetService<CommandService>();
           
            // Add your commands
           commands.CreateCommand("Smegmatta")
           .Do(async (e) =>
           {
               await e.Channel.SendMessage("Succ my memes mommy");
           });
            // Parameters are positional, so the command takes three arguments: a user name, a
            // numeric time and a type word.
            commands.CreateCommand("Jail")
            .Parameter("person")
            .Parameter("time")
            .Parameter("type")
           .Do(async (Arg) => {
               await JailCommand(Arg);
           });

            commands.CreateCommand("HooplaHour")
           .Do(async (e) => {
               await HooplaHour(e);
           });

             
             commands.CreateCommand("Say")
           .Parameter("WhatToSay", ParameterType.Multiple)
           .Do(async (e) => {
               await Say(e);
           });

             commands.CreateCommand("Delete")
            .Parameter("Amount")
            .Do(async (e) => {
                await Delete(e);
            });

            commands.CreateCommand("Hoopla")
            .Do(async (Arg) =>
            {
                // Rand.Next(Length) yields 0 to Length - 1, so every quote can be picked.
                int Index = Rand.Next(HooplaQuotes.Length);
                string Hoopla = HooplaQuotes[Index];
                await Arg.Channel.SendMessage(Hoopla);
            });
            commands.CreateCommand("ToggleSayLogging").Do(async (Arg) =>
              {
                  await ToggleSayLogging(Arg);
              });
            commands.CreateCommand("Vote").Parameter("StartOrStop").Do(async (Arg) =>
            {
                await VoteCom(Arg);
            });
            // Connecting is the constructor's last step, after every handler and command is in
            // place.
            Discord.ExecuteAndWait(async () =>
            {
                await Discord.Connect("YOUR_BOT_TOKEN", TokenType.Bot); // Uses Bot Token
                
            });
        }

        private void Discord_MessageReceived(object sender, MessageEventArgs e)
        {
            e.Channel.SendMessage("Text");
            if (e.Message.Text.ToLower().Contains("quill"))
            {
                string Message = "Some fuccboy tryna pop off with Rooks real name kek";
                e.Message.Delete();
                e.Channel.SendMessage(Message);
                e.Channel.SendTTSMessage(Message);
            }
        }
        
        private void Log(object Sender, LogMessageEventArgs e)
        {
            Console.WriteLine(e.Message);
        }
        /// <summary>
        /// Static state shared by all Bot instances: the flag halts reminder loops, and the run
        /// counter lets a newer start retire any older loop.
        /// </summary>
        private static bool ContinueVoteReminder = false;
        private static int VoteReminderRun = 0;
      
        /// <summary>
        /// Each start takes a new run number and loops while the flag is set and its number is
        /// still the latest, posting a TTS reminder and then sleeping 15 minutes. The condition is
        /// only checked after a delay ends. So after a stop and a new start within 15 minutes, the
        /// old loop (run 1) wakes, sees that run 2 is current and exits, leaving one loop. The
        /// start command's handler keeps running as long as its loop does.
        /// </summary>
        private async Task StartVoteReminder(CommandEventArgs Arg)
        {
            ContinueVoteReminder = true;
            int Run = ++VoteReminderRun;
            var Channel = Arg.Channel;
            await Channel.SendTTSMessage("Beginning Vote Reminder.");
            while (ContinueVoteReminder && Run == VoteReminderRun)
            {
                await Channel.SendTTSMessage("@everyone, please vote in #votesmata.");
                await Task.Delay(VoteReminderInterval);
            }
        }

        private async Task VoteCom(CommandEventArgs Arg)
        {
            // Only "start" and "stop", in any letter case, do anything; other words are silently
            // ignored.
            switch (Arg.Args[0].ToLower())
            {
                case "stop":
                    await StopVoteReminder(Arg);
                    break;
                case "start":
                    await StartVoteReminder(Arg);
                    break;
            }
        }

        /// <summary>
        /// Clearing the flag does not interrupt a running loop; the loop ends once its current
        /// 15-minute delay finishes.
        /// </summary>
        private async Task StopVoteReminder(CommandEventArgs Arg)
        {
            ContinueVoteReminder = false;
        }

        private async Task ToggleSayLogging(CommandEventArgs Arg)
        {
            // Only one hard-coded user id may flip the flag; anyone else is told their own id.
            if (Arg.User.Id == 123456789012345678)
            {
                if (!DoLogSayCommands)
                {
                    await Arg.Channel.SendTTSMessage("Okally Dokally, I will now log who says what.");
                    DoLogSayCommands = true;
                }
                else
                {
                    await Arg.Channel.SendTTSMessage("Alright, no more logging.");
                    DoLogSayCommands = false;
                }
            }
            else
            {
                await Arg.Channel.SendTTSMessage($"You are not my creator. Your ID is {Arg.User.Id}");
            }
        }

        /// <summary>
        /// Only admins get past the first check, and a target of "smegmatta" in any case is
        /// refused. For each matching user and each server role named "Prisoner", a JailKey is
        /// added and the role is granted. float.Parse runs before AddRoles, so a non-numeric time
        /// throws before the first user gets the role. If no such role exists, nothing is recorded.
        /// </summary>
        private async Task JailCommand(CommandEventArgs Arg)
        {
            string TargetName = Arg.Args[0];
            string Time = Arg.Args[1];
            string Type = Arg.Args[2];
            if (!isAdmin(Arg.User.Id))
            {
                await Arg.Channel.SendMessage($"Warning, the faygola by the name of {Arg.User.Name} has attempted to use the jail command.");
                return;
            }
            
            if (TargetName.ToLower() == "smegmatta")
            {
                await Arg.Channel.SendMessage("Fuck off");
                return;
            }
            await Arg.Channel.SendMessage($"Target:{TargetName}, time:{Time}, type:{Type}");

            var Targets = Arg.Server.FindUsers(TargetName);
            foreach (User User in Targets)
            {
                var Roles = Arg.Server.FindRoles("Prisoner");
                foreach (var Role in Roles)
                {
                    await Arg.Channel.SendMessage("Adding Prisoner role");
                    Jail.Add(new JailKey() { User = User, TimeLeft = float.Parse(Time), Type = Type });
                    await User.AddRoles(Role);
                }
            }
        }

        /// <summary>
        /// Posts a fixed sequence of lines in order, with a 5-second pause after the opening line
        /// and another midway; the opening "disabled" line is always followed by the rest.
        /// </summary>
        private async Task HooplaHour(CommandEventArgs Arg)
        {
            await Arg.Channel.SendMessage("HooplaHour is disabled until spam filter is in place.");
            await Task.Delay(5 * 1000);

            await Arg.Channel.SendMessage("JK");
            await Arg.Channel.SendMessage("Hark young ones, for the time comes to praise hoopla.");
            await Arg.Channel.SendMessage("Young children of old, bungers of new. Lay me your memes.");
            await Arg.Channel.SendMessage("In the old days, there existed a great menace. QuadBoosted");
            await Arg.Channel.SendMessage("In those days, this monster, QuadBoosted, beaned many young black boys and young indian girls.");
            await Arg.Channel.SendMessage("But a foolish Memer stood up to oppose him.");
            await Arg.Channel.SendMessage("Before the final meme was made, QuadBoosted opened a portal in smegma, and flung him into /r/PostAndBecomeAMod. Where his lack of memes wasnt law");
            await Arg.Channel.SendMessage("Now the fool wishes to return, and undo the future that is QuadBoosted");
            await Arg.Channel.SendMessage("Gotta get back, back to /r/Smite memer Hoopla hoop hoop, hoop, hoop watcha");
            await Task.Delay(5 * 1000);
            await Arg.Channel.SendMessage("It's beeb 50 minutes.");

            await Arg.Channel.SendMessage("But Hoopla..does not age.");
            await Arg.Channel.SendMessage("Time has lost its effect on him.");
            await Arg.Channel.SendMessage("Yet...the meme shortage continues.");
            await Arg.Channel.SendMessage("QuadBoosteds grasp chokes my dick, anus, and smegma.");
            await Arg.Channel.SendMessage("Hope is dank");
            await Arg.Channel.SendMessage("Gotta get back. back to /r/smite, Ghandi Hoopla");
        }

        /// <summary>
        /// Bounds are inclusive: Clamp(40, 0, 25) returns 25 and Clamp(-3, 0, 25) returns 0.
        /// </summary>
        public static int Clamp(int value, int min,int max)
    {
        if (value < min) return min;
        if (value > max) return max;
        return value;
    }

        /// <summary>
        /// Reacts to "/tts" anywhere in a message's text, not only at its start.
        /// </summary>
        private async Task OnChat(object Sender, MessageEventArgs Arg)
        {
            if(Arg.Message.Text.Contains("/tts"))
            {
                await Arg.Channel.SendTTSMessage("When you low key fuck up the TTS like a bunger");
            }
        }

        /// <summary>
        /// Compares the sender's display name, not the id, with DoctorWhouresName, so the reply
        /// follows whoever currently has that name.
        /// </summary>
        private async Task DoctorHooplaChat(object Sender, MessageEventArgs Arg)
        {
            if(Arg.User.Name == DoctorWhouresName)
            {
                await Arg.Channel.SendMessage("-Ghandi Hoopla");
            }
        }

        private const string DoctorWhouresName = "NightlyPlaid";

        /// <summary>
        /// Messages that ContainsBannedName flags are deleted and answered, except those from two
        /// user names, which are compared exactly and case-sensitively.
        /// </summary>
        private async Task FilterChat(MessageEventArgs Arg)
        {
            if(ContainsBannedName(Arg.Message.Text))
            {
                if (Arg.Message.User.Name != "Rook" && Arg.Message.User.Name != "the grumpy duck baron")
                {
                    await Arg.Message.Delete();
                    await Arg.Channel.SendMessage("some faygola tryna pop off on Rook LAMO");
                }
            }
        }

        /// <summary>
        /// One fixed user id is refused first. Then the whole message text, including the command
        /// itself, is screened with ContainsBannedName. Otherwise each argument is followed by a
        /// space ("hi", "there" becomes "hi there "), the caller's name is prefixed if logging is
        /// on, the result is spoken as TTS, and the command message is deleted afterwards.
        /// </summary>
        private async Task Say(CommandEventArgs Arg)
        {
            if (Arg.User.Id == 5413)
            {
                await Arg.Channel.SendTTSMessage("zzqqpp77 is an ass-kissing cuck.");
                return;
            }
            if (ContainsBannedName(Arg.Message.Text))
            {
                await Arg.Channel.SendTTSMessage("I'm not saying that.");
                return;
            }
            var TargetString = new StringBuilder();
            if (DoLogSayCommands)
            {
                TargetString.Append($"{Arg.User.Name}: ");
                
            }
            foreach (var S in Arg.Args)
            {
                TargetString.Append(S);
                TargetString.Append(" ");                
            }
            await Arg.Channel.SendTTSMessage(TargetString.ToString());
            await Arg.Message.Delete();
        }

        /// <summary>
        /// Cooldown flag for Delete, shared across every channel and server this Bot serves; it is
        /// cleared when a mass delete starts and set again when the cooldown ends.
        /// </summary>
        private bool isAbleToDelete = true;

        /// <summary>
        /// Refused in any channel named "maude"; otherwise the caller needs a server role named
        /// "Sex Police" or an id in AdminIDS.
        /// </summary>
        private async Task Delete(CommandEventArgs Arg)
        {
            if (Arg.Channel.Name == "maude")
            {
                await Arg.Channel.SendTTSMessage("Mass Delete not allowed here.");
                return;
            }
            bool isOkDeleter = false;
            foreach (var Role in Arg.Server.FindRoles("Sex Police"))
            {
                if (Arg.Message.User.HasRole(Role))
                {
                    isOkDeleter = true;
                }
            }
            if (isAdmin(Arg.User.Id))
            {
                isOkDeleter = true;
            }
                if (isOkDeleter)
                {
                    if (isAbleToDelete)
                    {
                        // int.Parse runs before the flag is cleared, so a non-numeric amount
                        // throws without starting a cooldown. Example: "40" clamps to 25, 26
                        // messages are downloaded and deleted, and the cooldown is 1000 * (25 * 2)
                        // = 50000 ms. "-3" clamps to 0, downloads 1 message and waits 0 ms.
                        int UnclampedAmount = int.Parse(Arg.Args[0]);
                        isAbleToDelete = false;
                        int Amount = Clamp(UnclampedAmount, 0, 25);
                        Amount++;
                        var messagesToDelete = await Arg.Channel.DownloadMessages(Amount);
                        // Posted after the download, so the announcement is not among the deleted
                        // messages; it shows the requested text alongside the clamped count.
                        var lastMes = await Arg.Channel.SendTTSMessage($"Mass delete of {Arg.Args[0]} initiated by {Arg.User.Name}. Actual amount to attempt the delete will be: {Amount - 1}\n I will delete this message once the cooldown is up.");
                        await Arg.Channel.DeleteMessages(messagesToDelete);
                        var Cooldown = 1000 * ((Amount - 1) * 2);
                        // One admin, matched on both name and id, gets a 1 ms cooldown instead.
                        if (Arg.User.Name == "Captain Toast" && isAdmin(Arg.User.Id))
                        {
                            Cooldown = 1;
                        }
                        await Task.Delay(Cooldown);
                        // The flag is restored before the announcement is deleted, so a failure in
                        // that last step still leaves deleting enabled.
                        isAbleToDelete = true;
                        await lastMes.Delete();
                    }
                    else
                    {
                        await Arg.Channel.SendTTSMessage("Delete cooldown is in effect. Cooldown is (Number deleted * 2) from when it starts.");
                    }
                } else
                {
                    await Arg.Channel.SendTTSMessage($"Warning, the faygola by the name of {Arg.User.Name} has attempted to use the delete command.");
                }
            }
        }
}

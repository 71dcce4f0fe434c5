/*
 * Adds a "matta" chat command to the owning bot and answers it by uploading an image chosen by
 * keyword. The constructor calls Init, which stores the owner and registers the handler on the
 * client's command service. UploadMatta either lists every keyword in ImageMap, or removes the
 * invoking message and looks the keyword up. An unknown keyword gets a short-lived reply. A match
 * sends the mapped file, given as a relative path.
 */
using Discord.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace NorroRel
{
    class MattaBot
    {

        private static Random Rand = new Random();

        /// <summary>
        /// Keys must stay lowercase because the argument is lowercased before lookup; the values
        /// are relative paths under a Mattas folder.
        /// </summary>
        private static Dictionary<string, string> ImageMap = new Dictionary<string, string>()
        {
            {"egg","Mattas/eggmatta.png"},
            {"rook","Mattas/realrookmatta.png"},
            {"jewish","Mattas/jewishmatta.png"},
            {"many","Mattas/mattamattamattamattamattamattamattamattamattamatta.png"},
            {"sikh","Mattas/muslimatta.png"},
            {"nig","Mattas/nigmatta.png"},
            {"shade","Mattas/Shadematta 1.5.png"},
            {"welding","Mattas/weldingmatta.png"},
            {"walt","Mattas/Waltmatta.png"},
            {"fed", "Mattas/mafiamatta.png"},
            {"king","Mattas/mattaking.png"},
            {"matta","Mattas/mattamatta.png"},
            {"military","Mattas/Milimatta.png" },
            {"pajama","Mattas/pajamatta.png" },
            {"thicc","Mattas/Thiccmatta.png"  },
            { "trump","Mattas/trumpmatta.png" },
            { "metal-gun","Mattas/metalmatta.png" },
            { "metal-baton","Mattas/metalmatta baton.png" },
            {  "metal-baton-and-shield","Mattas/metalmatta baton shield.png" },
            { "metal-gun-and-shield","Mattas/metalmatta with shield.png" },
            {"quill","Mattas/@rookmatta - copy.png" },
            {"pizza","Mattas/Pizzamatta.png"}
        };
        private Bot Owner;
        private void Init(Bot Owner)
        {
            this.Owner = Owner;
            // The command service has to be installed on the client before this runs, which is why
            // Bot calls UsingCommands before constructing MattaBot.
            var commands = Owner.Discord.GetService<CommandService>();
            commands.CreateCommand("matta")
            .Parameter("MattaType")
            .Do(async (e) =>
            {
                await UploadMatta(e);
            });
        }

        public MattaBot(Bot Owner)
        {
            Init(Owner);
        }
        private async Task UploadMatta(CommandEventArgs Args)
        {
            // "list" is checked before the map, so it can never serve as an image key. The listing
            // keeps a trailing separator: with only egg and rook it would print "Current mattas
            // are: egg, rook, ".
            if(Args.Args[0].ToLower() == "list")
            {
                StringBuilder builder = new StringBuilder();
                
                foreach(KeyValuePair<string, string> KeyVal in ImageMap)
                {
                    builder.Append($"{KeyVal.Key}, ");
                }
                await Args.Channel.SendMessage($"Current mattas are: {builder}");
                return;
            }
      
            // From here on the invoking message is removed, and a placeholder notice is posted and
            // deleted again before the key is even checked.
            await Args.Message.Delete();
            var uploadingMessage = await Args.Channel.SendMessage($"Uploading matta...");
            string TrueKey = Args.Args[0].ToLower();
            await uploadingMessage.Delete();
            if (!ImageMap.ContainsKey(TrueKey))
            {
                
                // The reply is edited after 2.5 s into a heart mention of a random channel user,
                // where Rand.Next(0, Length) gives an index from 0 to Length - 1, and is removed
                // 0.55 s later.
                var noMatta = await Args.Channel.SendMessage("No matta of that kind exists!");
                await Task.Delay(2500);
                var ChannelUsers = Args.Channel.Users.ToArray();
                int RandomIndex = Rand.Next(0, ChannelUsers.Length);
                await noMatta.Edit($":heart: {ChannelUsers[RandomIndex].Mention}  :heart: ");
                await Task.Delay(550);
                await noMatta.Delete();
                return;
            }
            var File = ImageMap[TrueKey];
            try
            {
               
                await Args.Channel.SendFile(File);
            }catch(FileNotFoundException)
            {
                // Only a missing file is caught here; the notice deletes itself after 5 s.
                var noMatta = await Args.Channel.SendMessage("That mattas filepath was incorrect!");
                await Task.Delay(5000);
                await noMatta.Delete();
            }

        }
    }
}

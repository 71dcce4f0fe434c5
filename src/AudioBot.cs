/*
 * Declares an audio helper that keeps a reference to its owning Bot.
 */
using Discord;
using Discord.Audio;
using Discord.Commands;
using System.Threading.Tasks;

namespace NorroRel
{
    class AudioBot
    {
        public Bot Owner;

        private async Task PlayMusic(CommandEventArgs Args)
        {
        }
    }
}

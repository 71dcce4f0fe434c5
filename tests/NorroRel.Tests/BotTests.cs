/*
 * Tests the Bot end to end through the stub client. Chat replaces Console.In with scripted chat
 * lines and Console.Out with a synchronized capture, builds a Bot, and returns a function that
 * reads everything printed so far. Each test then checks lines such as "#general Bot: text" for
 * posts and "#general deleted User: text" for removals, and polls with WaitFor for output that
 * comes after a delay. Each run redirects the console of the whole process, so the assembly
 * attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorroRel.Tests
{
    public class BotTests
    {
        // Runs a Bot on the chat lines and returns what it prints, then and later.
        private static Func<string> Chat(params string[] lines)
        {
            var printed = new StringWriter();
            // TextWriter.Synchronized returns a writer whose methods lock on the writer itself, so
            // locking on output below keeps a read of the buffer from overlapping a write made on
            // another thread.
            var output = TextWriter.Synchronized(printed);
            // The console is swapped before new Bot() because the stub client takes Console.Out
            // into its Server when it is built and reads Console.In when Connect runs; the last
            // joined line has no newline, but ReadLine still returns it before null ends the
            // reader.
            Console.SetIn(new StringReader(string.Join("\n", lines)));
            Console.SetOut(output);
            new Bot();
            return () => { lock (output) return printed.ToString(); };
        }

        // What a handler that waits has printed once the expected text is in, or after 30 seconds.
        private static string WaitFor(Func<string> printed, string expected)
        {
            // Polls every 100 ms, at most 300 times, which is about 30 seconds; if the text never
            // appears, it still returns the output, so the assertion that follows fails and shows
            // what was printed.
            for (int i = 0; i < 300 && !printed().Contains(expected); i++)
                Thread.Sleep(100);
            return printed();
        }

        [Fact]
        public void SmegmattaAnswersInItsChannel()
        {
            var printed = Chat("user 7 Rook", "#general 7 /Smegmatta");
            Assert.Contains("#general Bot: Succ my memes mommy", printed());
        }

        [Fact]
        public void HooplaPostsAQuoteAlsoWhenCalledByMention()
        {
            // The second line is addressed by mention: the stub bot's id is 1, so "<@1> " is cut
            // off as the prefix. The pattern needs a bot post followed by the signature with no
            // "#" in between, and it must match exactly twice.
            var printed = Chat("user 7 Rook", "#general 7 /Hoopla", "#general 7 <@1> Hoopla");
            Assert.Equal(2, Regex.Matches(printed(), "#general Bot: [^\n]*\n[^#]*-Ghandi Hoopla").Count);
        }

        [Fact]
        public void HooplaHourTellsTheStoryAfterBothWaits()
        {
            // The first reply is expected at once, but the closing line only after the waits, so
            // that line is polled.
            var printed = Chat("user 7 Rook", "#general 7 /HooplaHour");
            Assert.Contains("#general Bot: HooplaHour is disabled until spam filter is in place.", printed());
            Assert.Contains("#general Bot: Gotta get back. back to /r/smite, Ghandi Hoopla", WaitFor(printed, "Gotta get back. back"));
        }

        [Fact]
        public void JailFromAnAdminEchoesAndGivesThePrisonerRole()
        {
            // The user line keeps the rest of the line as the name, so "Night Plaid" keeps its
            // space, and the quoted target stays one argument despite its lower case. The second
            // run repeats the command from id 7 and expects a warning and no role.
            var printed = Chat("role Prisoner", "user 123456789012345678 Maker", "user 8 Night Plaid", "#general 123456789012345678 /Jail \"night plaid\" 5 hard");
            Assert.Contains("#general Bot: Target:night plaid, time:5, type:hard", printed());
            Assert.Contains("Prisoner given to Night Plaid", printed());
            printed = Chat("role Prisoner", "user 7 Rook", "user 8 Night Plaid", "#general 7 /Jail \"night plaid\" 5 hard");
            Assert.Contains("#general Bot: Warning, the faygola by the name of Rook has attempted to use the jail command.", printed());
            Assert.DoesNotContain("given to", printed());
        }

        [Fact]
        public void SayPostsTheWordsAsTtsAndDeletesTheCommand()
        {
            var printed = Chat("user 7 Rook", "#general 7 /Say hello there");
            // The expected tts text ends with a space after the last word, before the newline.
            Assert.Contains("#general Bot (tts): hello there \n", printed());
            Assert.Contains("#general deleted Rook: /Say hello there", printed());
        }

        [Fact]
        public void ToggleSayLoggingFromTheCreatorPrefixesSayWithTheSpeaker()
        {
            var printed = Chat("user 123456789012345678 Maker", "#general 123456789012345678 /ToggleSayLogging", "#general 123456789012345678 /Say hi",
                "#general 123456789012345678 /ToggleSayLogging", "#general 123456789012345678 /Say bye");
            Assert.Contains("(tts): Okally Dokally, I will now log who says what.", printed());
            Assert.Contains("(tts): Maker: hi ", printed());
            Assert.Contains("(tts): Alright, no more logging.", printed());
            Assert.Contains("(tts): bye ", printed());
        }

        [Fact]
        public void DeleteRemovesTheNewestMessagesAndLaterItsNotice()
        {
            // The grant line splits into three parts, so the role name keeps its space. Asked to
            // delete one message, the bot is expected to remove the command post and the newest
            // earlier message, "second", but not "first". The earlier "/Delete x" must not trigger
            // the cooldown seen in a later test.
            var printed = Chat("role Sex Police", "user 7 Rook", "grant 7 Sex Police", "user 8 Plaid",
                "#general 7 /Delete x", "#general 8 first", "#general 8 second", "#general 7 /Delete 1");
            Assert.Contains("#general deleted Rook: /Delete 1", printed());
            Assert.Contains("#general deleted Plaid: second", printed());
            Assert.DoesNotContain("deleted Plaid: first", printed());
            Assert.Contains("(tts): Mass delete of 1 initiated by Rook. Actual amount to attempt the delete will be: 1", printed());
            Assert.Contains("#general deleted Bot: Mass delete of 1", WaitFor(printed, "deleted Bot: Mass delete"));
        }

        [Fact]
        public void VoteStartPostsTheFirstReminder()
        {
            var printed = Chat("user 7 Rook", "#general 7 /Vote start");
            Assert.Contains("#general Bot (tts): Beginning Vote Reminder.\n#general Bot (tts): @everyone, please vote in #votesmata.", printed());
        }

        [Fact]
        public void MattaListsTheKeysAndUploadsAPicture()
        {
            // The file post must match the stub's "[file path, N bytes]" line, so
            // Mattas/eggmatta.png has to exist under the working directory; otherwise the stub's
            // SendFile throws FileNotFoundException.
            var printed = Chat("user 7 Rook", "#general 7 /matta list", "#general 7 /matta egg");
            Assert.Contains("#general Bot: Current mattas are: egg, rook, ", printed());
            Assert.Matches("#general Bot: \\[file Mattas/eggmatta.png, [1-9][0-9]* bytes\\]", printed());
        }

        [Fact]
        public void ChatAnswersTtsBannedNamesAndNightlyPlaid()
        {
            // "try /tts" does not start with the prefix, so it is plain chat rather than a
            // command; the line with Quil is expected to be deleted, with the answer on the next
            // printed line.
            var printed = Chat("user 7 Plaid", "user 8 NightlyPlaid", "#general 7 try /tts", "#general 7 hey Quil", "#general 8 hi");
            Assert.Contains("#general Bot (tts): When you low key fuck up the TTS like a bunger", printed());
            Assert.Contains("#general deleted Plaid: hey Quil\n#general Bot: some faygola tryna pop off on Rook LAMO", printed());
            Assert.Contains("#general Bot: -Ghandi Hoopla", printed());
        }

        [Fact]
        public void JailAndSayRefuse()
        {
            var printed = Chat("role Prisoner", "user 7 Rook", "user 8 Smegmatta", "user 5413 Zed", "user 123456789012345678 Maker",
                "#general 123456789012345678 /Jail smegmatta 5 hard", "#general 7 /Say hi marsh", "#general 5413 /Say hi");
            Assert.Contains("#general Bot: Fuck off", printed());
            Assert.DoesNotContain("given to", printed());
            Assert.Contains("#general Bot (tts): I'm not saying that.", printed());
            Assert.Contains("#general Bot (tts): zzqqpp77 is an ass-kissing cuck.", printed());
            Assert.DoesNotContain("(tts): hi", printed());
        }

        [Fact]
        public void ToggleSayLoggingFromAnyoneElseChangesNothing()
        {
            var printed = Chat("user 7 Rook", "#general 7 /ToggleSayLogging", "#general 7 /Say hi");
            Assert.Contains("#general Bot (tts): You are not my creator. Your ID is 7", printed());
            Assert.Contains("#general Bot (tts): hi ", printed());
        }

        [Fact]
        public void DeleteIsRefusedInMaudeToMembersWithoutTheRoleAndDuringTheCooldown()
        {
            // In #general the first delete is expected to run and the second to meet the cooldown.
            // A fresh Bot then expects the creator id to pass without the role, with a request for
            // 30 cut to 25.
            var printed = Chat("role Sex Police", "user 7 Rook", "grant 7 Sex Police", "user 8 Captain Toast",
                "#maude 7 /Delete 1", "#other 8 /Delete 1", "#general 7 /Delete 1", "#general 7 /Delete 1");
            Assert.Contains("#maude Bot (tts): Mass Delete not allowed here.", printed());
            Assert.DoesNotContain("#maude deleted", printed());
            Assert.Contains("#other Bot (tts): Warning, the faygola by the name of Captain Toast has attempted to use the delete command.", printed());
            Assert.DoesNotContain("#other deleted", printed());
            Assert.Contains("#general Bot (tts): Delete cooldown is in effect.", printed());
            printed = Chat("user 123456789012345678 Captain Toast", "#general 123456789012345678 /Delete 30");
            Assert.Contains("Actual amount to attempt the delete will be: 25", printed());
        }

        [Fact]
        public void UnknownMattaIsPostedEditedToAMentionAndDeleted()
        {
            var printed = Chat("user 7 Rook", "#general 7 /matta nope");
            Assert.Contains("#general Bot: No matta of that kind exists!", printed());
            var after = WaitFor(printed, "#general deleted Bot: :heart:");
            // The edited text may mention either <@7> or <@1>.
            Assert.Matches("#general edited Bot: :heart: <@(7|1)>  :heart: ", after);
            Assert.Contains("#general deleted Bot: :heart:", after);
        }

        [Fact]
        public void FilterLeavesRookAndTheBaronAlone()
        {
            // Both of these members post a word that the filter acts on in another test, and
            // neither message is expected to be deleted or answered.
            var printed = Chat("user 7 Rook", "user 8 the grumpy duck baron", "#general 7 quill", "#general 8 quill");
            Assert.DoesNotContain("deleted", printed());
            Assert.DoesNotContain("pop off", printed());
        }
    }
}

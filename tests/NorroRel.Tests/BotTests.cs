using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorroRel.Tests
{
    public class BotTests
    {
        // Runs a Bot on the chat lines and returns what it printed up to the end of the input.
        private static Func<string> Chat(params string[] lines)
        {
            var printed = new StringWriter();
            var output = TextWriter.Synchronized(printed);
            Console.SetIn(new StringReader(string.Join("\n", lines)));
            Console.SetOut(output);
            new Bot();
            return () => { lock (output) return printed.ToString(); };
        }

        [Fact]
        public void SmegmattaAnswersInItsChannel()
        {
            var printed = Chat("user 7 Rook", "#general 7 /Smegmatta");
            Assert.Contains("#general Bot: Succ my memes mommy", printed());
        }
    }
}

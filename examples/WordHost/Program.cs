// Example host: plays Word's part only. It opens a text document (one paragraph a line) in the Word
// stand-in (stubs/WordStub), starts the add-in through IDTExtensibility2 as Word does, lets it run
// a few seconds, shuts it down and prints the document's paragraphs with their IDs and comments.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using Extensibility;
using Stubs.Word;
using Symenex.Common.WPF.ExtensionMethods;
using Symenex.IQ.Extensions.WordAddIn;
using Word = Microsoft.Office.Interop.Word;

namespace WordHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: WordHost.exe <document.txt>");
                return 2;
            }
            WordApplication word = new WordApplication();
            Word.Document document = word.Open(args[0]);

            IDTExtensibility2 addIn = new AddIn();
            Array custom = new object[0];
            addIn.OnConnection(word, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            addIn.OnStartupComplete(ref custom);

            // Word's message loop, for a few seconds.
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed < TimeSpan.FromSeconds(3))
            {
                Dispatcher.CurrentDispatcher.DoEvents();
                Thread.Sleep(50);
            }

            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);

            for (int i = 1; i <= document.Paragraphs.Count; i++)
            {
                Word.Paragraph paragraph = document.Paragraphs[i];
                Console.WriteLine("{0}\t[{1}]\t{2}", i, paragraph.ID, paragraph.Range.Text.TrimEnd('\r'));
            }
            for (int i = 1; i <= document.Comments.Count; i++)
            {
                Word.Comment comment = document.Comments[i];
                Console.WriteLine("comment on \"{0}\": {1}", comment.Scope.Text, comment.Range.Text.Replace('\r', ' ').Trim());
            }
            return 0;
        }
    }
}

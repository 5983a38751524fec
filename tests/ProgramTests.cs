/*
 * Runs the NorthwindActivities program or the workflow runtime on XOML markup and checks the
 * console lines they print. Capture swaps in a string writer for the console, and RunMain also
 * switches the working directory before invoking the program's Main by reflection. Each test
 * restores both in finally blocks, so a failing step cannot leave the console or directory changed
 * for the next test.
 */
using System;
using System.IO;
using System.Threading;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Xml;
using Xunit;

namespace NorthwindActivities
{
    public class FailingActivity : Activity
    {
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Throwing here makes the runtime raise WorkflowTerminated with this exception instead
            // of WorkflowCompleted.
            throw new InvalidOperationException("Stokta ürün yok");
        }
    }

    // One class, so that the tests, which swap the console and working directory, never run at once.
    public class ProgramTests
    {
        /// <summary>
        /// The t prefix points at the test assembly, so the runtime can load FailingActivity, which
        /// is defined in this file. {0} receives the child steps of each test.
        /// </summary>
        private const string Flow = "<SequentialWorkflowActivity xmlns='http://schemas.microsoft.com/winfx/2006/xaml/workflow'"
            + " xmlns:n='clr-namespace:NorthwindActivities;Assembly=NorthwindActivities'"
            + " xmlns:t='clr-namespace:NorthwindActivities;Assembly=NorthwindActivities.Tests'>{0}</SequentialWorkflowActivity>";

        private static string[] Capture(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            // RemoveEmptyEntries drops blank lines, so the expected arrays list only lines with
            // text.
            return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string[] RunMain(string directory)
        {
            string current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(directory);
            try
            {
                // Calls the entry point of the assembly that holds ProductOrderActivity, passing
                // an empty argument array as Main's args.
                return Capture(() => typeof(ProductOrderActivity).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }

        [Fact]
        public void StartRunsShippedFlowThenReportsCompletion()
        {
            // Climbs from the test output folder to the program's own bin/Debug, so this test
            // depends on the two projects sitting side by side.
            string[] lines = RunMain(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../NorthwindActivities/bin/Debug"));

            Assert.Equal(new[]
            {
                "NW-1001 numaralı üründen 25 adet sipariş işlemi...",
                new DateTime(2027, 1, 15).ToShortDateString() + "  tarihine kadar sipariş edilmelidir.",
                "İşlemler tamamlandı"
            }, lines);
        }

        [Fact]
        public void OrderStepPrintsItsLinesBeforeItsChildAndDefaultsUnsetValues()
        {
            // The nested step sets only ProductNumber, so PartCount reads 0 and OrderDate reads
            // DateTime.MinValue, as the last two expected lines show; the parent's lines come
            // before its child's.
            string markup = string.Format(Flow,
                "<n:ProductOrderActivity ProductNumber='A-1' PartCount='3' OrderDate='2027-02-01'><n:ProductOrderActivity ProductNumber='B-2' /></n:ProductOrderActivity>");
            ManualResetEvent completed = new ManualResetEvent(false);

            string[] lines = Capture(() =>
            {
                using (WorkflowRuntime runtime = new WorkflowRuntime())
                {
                    runtime.WorkflowCompleted += delegate { completed.Set(); };
                    runtime.CreateWorkflow(XmlReader.Create(new StringReader(markup))).Start();
                    // Start only queues the run on the thread pool, so without this wait Capture
                    // would restore the console before anything was printed; after 10 seconds the
                    // test fails instead of hanging.
                    Assert.True(completed.WaitOne(10000));
                }
            });

            Assert.Equal(new[]
            {
                "A-1 numaralı üründen 3 adet sipariş işlemi...",
                new DateTime(2027, 2, 1).ToShortDateString() + "  tarihine kadar sipariş edilmelidir.",
                "B-2 numaralı üründen 0 adet sipariş işlemi...",
                DateTime.MinValue.ToShortDateString() + "  tarihine kadar sipariş edilmelidir."
            }, lines);
        }

        [Fact]
        public void FailingStepTerminatesAndPrintsTheError()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The markup file goes two folders above the working directory given to Main, in the
            // root of this temporary tree.
            string start = Directory.CreateDirectory(Path.Combine(root, "bin/Debug")).FullName;
            File.WriteAllText(Path.Combine(root, "ProductOrderFlow.xoml"), string.Format(Flow,
                "<n:ProductOrderActivity ProductNumber='C-3'><t:FailingActivity /></n:ProductOrderActivity>"));

            string[] lines = RunMain(start);
            // Deleting before the asserts means a failed assertion still leaves no temporary
            // folder behind.
            Directory.Delete(root, true);

            // The exception message is expected as the final line, and the completion line must be
            // absent because the run ended by termination.
            Assert.Equal("Stokta ürün yok", lines[lines.Length - 1]);
            Assert.DoesNotContain("İşlemler tamamlandı", lines);
        }
    }
}

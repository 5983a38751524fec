using System;
using System.Xml;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Threading;

namespace NorthwindActivities
{
    /// <summary>
    /// Exactly one of the two handlers is expected to signal per run, which is what lets WaitOne
    /// return.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Handlers are attached before Start so that a workflow finishing quickly still signals
        /// the handle. Main then blocks until either handler runs, and only then disposes the
        /// runtime. The markup path is relative to the working directory, two folders up.
        /// </summary>
        static void Main(string[] args)
        {
            // açık kalması gerektiği kadar workflow runtime engine oluştur
            using (WorkflowRuntime wrt = new WorkflowRuntime())
            {           
                // waitHandle değeri true olursa bekleme sonlanır
                AutoResetEvent waitHandle = new AutoResetEvent(false);

                // Workflow tamamlandığını bildiren event
                // Bu event üzerine waitHandle değeri true olur
                // Program ekrana bilgi verip sonlanır
                wrt.WorkflowCompleted += new EventHandler<WorkflowCompletedEventArgs>(delegate(object sender, WorkflowCompletedEventArgs e)
                {
                    Console.WriteLine("İşlemler tamamlandı");
                    waitHandle.Set();
                });
                
                // Herhangi bir hata sonrası Workflow Sonlandığında tetiklenen bu event
                // içinde hatayı ekrana bastır
                // waitHandle.Set() işareti ile beraber ekranda hatanın gösterildiği görsün
                // ve programdan çıksın için işaretleme yap
                wrt.WorkflowTerminated += new EventHandler<WorkflowTerminatedEventArgs>(delegate(object sender, WorkflowTerminatedEventArgs e)
                {
                    // The error is written before Set so it appears before the main thread wakes,
                    // disposes the runtime and exits.
                    Console.WriteLine(e.Exception.Message);
                    waitHandle.Set();

                });

                // XML okuyucu
                // Parametre olarak .xoml dosyasının yolunu istiyor
                XmlReader xoReader =
                    XmlReader.Create(@"..\..\ProductOrderFlow.xoml");

                // Yerleştireceğimiz workflow reader okuyucuda belirtilen 
                // workflow ile yerleştirilir
                WorkflowInstance wi;
                using (xoReader)
                {
                    wi = wrt.CreateWorkflow(xoReader);
                }
                
                // Workflow başlat
                wi.Start();

                // Bekle - Değer waitHandle true olmadan bekle...
                waitHandle.WaitOne();   
            }

        }
    }
}

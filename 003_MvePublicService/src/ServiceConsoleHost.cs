/*
 * This is the console entry point. It hosts PublicService through WCF at the base address read
 * from app settings, sets the login period that UserManager uses to expire sessions, and keeps the
 * service running until Enter is pressed. Only a CommunicationException is caught and reported
 * here.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Configuration;

namespace MvePublicService
{
    class ServiceConsoleHost
    {
        [STAThread]
        static void Main(string[] args)
        {
            Console.WriteLine("Bringing Service Online...");

            try
            {
                // The address comes from the baseAddress app setting.
                Uri baseAddress = new Uri(ConfigurationManager.AppSettings["baseAddress"]);

                //Start global settings
                UserManager.ValidLoginPeriodInHours = int.Parse(ConfigurationManager.AppSettings["ValidLoginPeriodInHours"]);

                using (ServiceHost host = new ServiceHost(typeof(MvePublicService.PublicService), baseAddress))
                {
                    // Open starts the endpoints, and from then on incoming calls are served while
                    // the main thread waits below.
                    host.Open();
                    
                    Console.WriteLine("The Service is ready.");
                    Console.WriteLine("Service Name = {0}.", ConfigurationManager.AppSettings["serverName"]);
                    Console.WriteLine("Service Address = {0}", ConfigurationManager.AppSettings["baseAddress"]);
                    Console.WriteLine("Press <ENTER> to terminate the Service.");
                    Console.WriteLine();
                    // This blocks the main thread; the service keeps handling requests until Enter
                    // is pressed.
                    Console.ReadLine();
                    host.Close();
                }
            }
            catch (CommunicationException ex)
            {
                // After a communication failure, the message is shown and the window stays open
                // until Enter is pressed.
                Console.WriteLine("An exception occured: {0}", ex.Message);
                Console.WriteLine("Press Enter to close eJournalServer.");
                Console.ReadLine();
            }
        }
    }
}

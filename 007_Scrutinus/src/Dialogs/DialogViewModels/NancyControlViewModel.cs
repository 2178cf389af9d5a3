/*
 * Backs the dialog that configures, starts and stops the built-in HTTP server. The constructor
 * loads port, autostart flag and chairman password from the application settings and lists the
 * addresses the server can listen on. Starting writes the chosen values back to the settings and
 * the database, then the static StartNancyServer rebuilds the server from those settings, so they
 * must be saved first. Stopping only stops an existing server, and both commands close the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Input;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using MahApps.Metro.Controls.Dialogs;

using NancyServer;

using DataModel.Models;
using Scrutinus.Localization;
using Scrutinus.Properties;


namespace Scrutinus.Dialogs.DialogViewModels
{
    public class NancyControlViewModel : ViewModelBase
    {
        public ICommand CloseCommand { get; set; }
        /// <summary>
        /// Holds the host name, each resolved IPv4 address, 127.0.0.1 and "localhost" as choices for
        /// the server to listen on.
        /// </summary>
        public ObservableCollection<string> NetworkAddresses { get; set; }
        /// <summary>
        /// Receives the addresses picked in the dialog; every item must be a string, since saving
        /// casts each one.
        /// </summary>
        public IList SelectedInterfaces { get; set; }

        public int ServerPort { get; set; }
        public ICommand StartServerCommand { get; set; }
        public ICommand StopServerCommand { get; set; }
        public bool AutostartNancy { get; set; }
        /// <summary>
        /// Edited in the dialog; saving writes it both to the settings and to a database parameter.
        /// </summary>
        public string ChairmanPassword { get; set; }


        public NancyControlViewModel()
        {
            NetworkAddresses = new ObservableCollection<string>();
            FillNetworkAddresses();

            ServerPort = Settings.Default.NancyServerPort;
            SelectedInterfaces = new List<string>();

            AutostartNancy = Settings.Default.AutoStartNancy;
            StartServerCommand = new RelayCommand(SaveSettingsAndStartNancyServer, false);
            StopServerCommand = new RelayCommand(StopNancyServer, false);
            CloseCommand = new RelayCommand(CloseWindow, false);

            ChairmanPassword = Settings.Default.ChairmanPassword;

            // An empty or whitespace stored password is replaced by a fixed default in the dialog;
            // it reaches the settings only when the user starts the server.
            if (string.IsNullOrWhiteSpace(ChairmanPassword))
            {
                ChairmanPassword = "1234";
            }
        }

        private void FillNetworkAddresses()
        {
            string localHostName = Dns.GetHostName();
            NetworkAddresses.Add(localHostName);

            IPHostEntry ipEntry = Dns.GetHostEntry(localHostName);
            IPAddress[] addresses = ipEntry.AddressList;

            // The server binds IPv4 addresses, 127.0.0.1 among them.
            foreach (IPAddress ipAddress in addresses.Where(a => a.AddressFamily == AddressFamily.InterNetwork).Append(IPAddress.Loopback).Distinct())
            {
                NetworkAddresses.Add(ipAddress.ToString());
            }

            NetworkAddresses.Add("localhost");
        }

        /// <summary>
        /// Stops any running server and builds a new one from the saved settings, so it also serves
        /// as a restart. Both user names share the chairman password and the same claims. When
        /// windowInitialized is false, an error is written to the console and rethrown instead of
        /// being shown in a dialog.
        /// </summary>
        public static void StartNancyServer(bool windowInitialized)
        {
            try
            {
                if (MainWindow.MainWindowHandle.ViewModel.NancyServer != null &&
                    MainWindow.MainWindowHandle.ViewModel.NancyServer.IsRunning)
                {
                    MainWindow.MainWindowHandle.ViewModel.NancyServer.StopHost();
                }

                SimpleNancyUserManager userManager = new SimpleNancyUserManager();
                userManager.Users.Add(new UserIdentity
                {
                    Claims = new List<string>() { "chairman", "marking" },
                    UserName = "chairman",
                    Password = Settings.Default.ChairmanPassword
                });
                userManager.Users.Add(new UserIdentity
                {
                    Claims = new List<string>() { "chairman", "marking" },
                    UserName = "chairperson",
                    Password = Settings.Default.ChairmanPassword
                });

                // Host names are stored comma-separated and each becomes one listen URI with the
                // saved port, e.g. "a,b" with port 8080 gives two URIs, for hosts a and b on port
                // 8080.
                string[] hosts = Settings.Default.NancyHostNames.Split(',');

                MainWindow.MainWindowHandle.ViewModel.NancyServer = new HttpServer(
                    hosts.Select(s => new System.Uri($"http://{s}:{Settings.Default.NancyServerPort}")).ToArray(),
                    Settings.Default.DataSource,
                    userManager);
                HttpServer.ApplicationLocale = Settings.Default.LanguageLocale;
                HttpServer.ShowCarouselDroppedOut = Settings.Default.ShowCarouselDroppedOut;
                HttpServer.MaxCouplesPerPageInCarousel = Settings.Default.CarouselMaxCouples;

                MainWindow.MainWindowHandle.ViewModel.NancyServer.StartHost();
            }
            catch(System.Exception e)
            {
                string message = "\r\n" + LocalizationService.Resolve(() => Text.NancyServerCannotStart);
                System.Console.WriteLine(message);
                if (windowInitialized)
                {
                    MainWindow.MainWindowHandle.ShowMessage(e.Message + message,
                        "Error starting Web Server",
                        MessageDialogStyle.Affirmative);
                }
                else throw;
            }
        }

        public void CloseWindow()
        {
            MainWindow.MainWindowHandle.CloseDialog();
        }

        /// <summary>
        /// Settings are saved before the server starts because StartNancyServer reads port, host
        /// names and password only from the settings. If any interface was chosen, the first one is
        /// opened in the default browser before the dialog closes.
        /// </summary>
        public void SaveSettingsAndStartNancyServer()
        {
            Settings.Default.NancyServerPort = ServerPort;
            // Stored comma-separated, the form StartNancyServer splits again; with nothing
            // selected the setting becomes empty.
            Settings.Default.NancyHostNames = string.Join(",", SelectedInterfaces.Cast<string>().ToArray());
            Settings.Default.AutoStartNancy = AutostartNancy;
            Settings.Default.ChairmanPassword = ChairmanPassword;

            Settings.Default.Save();

            // Save this to the database as well
            ScrutinusContext context = new ScrutinusContext();
            context.SetParameter("NancyServerControl.ChairmanPassword", ChairmanPassword);

            System.Uri[] hostAddresses = SelectedInterfaces.Cast<string>().Select(
                s => new System.Uri($"http://{s}:{ServerPort}")).ToArray();

            StartNancyServer(true);
            if (hostAddresses.Any())
            {
                Process.Start(hostAddresses.First().AbsoluteUri);
            }
            CloseWindow();
        }

        /// <summary>
        /// Stops the server only if one exists and keeps the object for a later restart; the dialog
        /// closes either way.
        /// </summary>
        public void StopNancyServer()
        {
            if (MainWindow.MainWindowHandle.ViewModel.NancyServer != null)
            {
                MainWindow.MainWindowHandle.ViewModel.NancyServer.StopHost();
            }

            CloseWindow();
        }
    }
}

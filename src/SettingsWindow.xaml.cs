/*
 * Provides the settings window, which fills two font pickers from the shared UnicodeMeta table,
 * saves the chosen fonts and the garbage flag to application settings, and activates a license
 * over HTTP. Window_Loaded filters the table by Type and restores the saved selections.
 * SaveDefaultFont writes the choices back. Activation sends the key and the MAC address as query
 * parameters in a GET request and parses the JSON reply into MainWindow.UsrData. It stores the key
 * and grants access only when the status is "Activated".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows;
using RestSharp;
using Unicode_Converter.Class;

namespace Unicode_Converter {
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window {
        public SettingsWindow() {
            InitializeComponent();
        }

        public List<string> DevUniFontList { get; set; }
        public List<string> GujUniFontList { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                // Distinct collapses rows that share an OutFont, so each font name appears once in
                // the picker even when several rows map to it.
                DevUniFontList = MainWindow.ClsGeneral.UnicodeMeta.AsEnumerable().Where(s => s.Field<string>("Type") == "Devanagari").Select(s => s.Field<string>("OutFont")).Distinct().ToList();
                DefaultDev.ItemsSource = DevUniFontList;

                DefaultDev.SelectedItem = Properties.Settings.Default.DevD;

                GujUniFontList = MainWindow.ClsGeneral.UnicodeMeta.AsEnumerable().Where(s => s.Field<string>("Type") == "Gujarati").Select(s => s.Field<string>("OutFont")).Distinct().ToList();
                DefaultGuj.ItemsSource = GujUniFontList;

                DefaultGuj.SelectedItem = Properties.Settings.Default.GujD;

                LblMsg.Content = UsrAccess.ActivationMsg;
                IsGarbage.IsChecked = UsrAccess.Garbage;
            } catch (Exception es) {
                MessageBox.Show(es.ToString());
            }
        }

        private void SaveDefaultFont(object sender, RoutedEventArgs e) {
            try {
                // If either picker has no selection, ToString throws and the catch shows the
                // error, so nothing after this line is saved.
                Properties.Settings.Default.DevD = DefaultDev.SelectedItem.ToString();
                Properties.Settings.Default.GujD = DefaultGuj.SelectedItem.ToString();
                Properties.Settings.Default.Garbage = IsGarbage.IsChecked.Value;
                Properties.Settings.Default.Save();
                // Saving only persists the flag, so it is also copied into UsrAccess for the
                // running session.
                UsrAccess.Garbage = IsGarbage.IsChecked.Value;
                LblMsg.Content = "Saved Successfully !!!";
            } catch (Exception es) {
                MessageBox.Show(es.ToString());
            }
        }

        private void ActivateLicense(object sender, RoutedEventArgs e) {
            try {
                ActivateLicense("https://licensing.example/uniconv_activate.php", LicenseKey.Text);
            } catch (Exception es) {
                LblMsg.Content = "Unable To Activate : " + es.Message;
            }
        }

        public void ActivateLicense(string url, string lic) {
            try {
                var client = new RestSharp.RestClient(url);
                var request = new RestSharp.RestRequest(RestSharp.Method.GET);
                // Parameters are added only when the url matches the activation endpoint exactly,
                // so any other url sends a request with no parameters.
                AddParameters(ref request, url, lic);
                RestSharp.IRestResponse response = client.Get(request);
                if (response.StatusCode == HttpStatusCode.OK) {
                    MainWindow.UsrData = Class.Credentials.FromJson(response.Content);
                    // A null parse result or an unrecognised status falls to the invalid-key
                    // branch and leaves UsrAccess.Access unchanged, while "Expired" explicitly
                    // revokes it.
                    if (MainWindow.UsrData != null && MainWindow.UsrData.Status == "Activated") {
                        LblMsg.Content = "Restart the application !!!";
                        // The key is persisted only on successful activation, so a rejected key
                        // never overwrites a stored one.
                        Properties.Settings.Default.LicenseKey = lic;
                        Properties.Settings.Default.Save();
                        UsrAccess.Access = true;
                    } else if (MainWindow.UsrData != null && MainWindow.UsrData.Status == "Expired") {
                        LblMsg.Content = "License Expired !!!";
                        UsrAccess.Access = false;
                    } else {
                        LblMsg.Content = "Invalid License Key !!!";
                    }
                } else {
                    LblMsg.Content = "Invalid License Key !!!";
                }
            } catch (Exception es) {
                // Request and parsing errors are caught here and shown in the label, so they do
                // not reach the caller's catch.
                LblMsg.Content = es.Message;
            }
        }

        private void AddParameters(ref RestSharp.RestRequest request, string url, string lic) {
            try {
                if (url == "https://licensing.example/uniconv_activate.php") {
                    request.AddParameter("LicenseKey", lic, RestSharp.ParameterType.QueryString);
                    request.AddParameter("MACAddress", Methods.GetMacAddress(), RestSharp.ParameterType.QueryString);
                }
            } catch (Exception es) {
                LblMsg.Content = es.Message;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}

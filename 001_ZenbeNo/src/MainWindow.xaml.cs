/*
 * Shows HTML templates in a browser control and hosts the local API that chooses which one. The
 * API stores a model in GlobalClass, and a timer on the window's thread polls it every 200 ms.
 * change_html fills the named template from the model's data, then clears the template name once
 * it is shown. Loading the window sets the template folder and starts the web host.
 */
using Newtonsoft.Json;
using Owin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Web.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Forms;
using System.IO;
using Microsoft.Owin.Hosting;

namespace ZenbeNo
{
    public partial class MainWindow : System.Windows.Window
    {
        System.Windows.Forms.Timer timer;
        public MainWindow()
        {
            // A Windows Forms timer raises Tick on the thread that runs the message loop, which
            // here is the window's thread.
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(change_html);
            timer.Interval = 200;
            timer.Start();
            GlobalClass.model = new model();
            // SliderInit matches no named branch, so the first tick shows Main.html.
            GlobalClass.model.template = "SliderInit";
            this.ShowInTaskbar = false;
            InitializeComponent();
        }
        string path = "";
        public void change_html(object sender, EventArgs e)
        {
            // The window renders, and then clears, the model it read here; one that the API hands
            // over meanwhile waits for the next tick.
            model model = GlobalClass.model;
            // An empty template means the current page stays and nothing is redrawn.
            if (!string.IsNullOrEmpty(model.template))
                this.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    string tempHtml = "";
                    if (model.template == "NewOrder")
                    {
                        tempHtml = System.IO.File.ReadAllText(path + @"\Template\NewOrder.html");
                        string rowsHtml = "";

                        List<OrderRow> orderRows = JsonConvert.DeserializeObject<List<OrderRow>>(model.data);
                        foreach (OrderRow row in orderRows)
                        {
                            rowsHtml += "<tr>";
                            // Text fields are HTML-encoded before they go into the table. Amount
                            // is a number and is written in the current culture's format.
                            rowsHtml += "<td>" + System.Net.WebUtility.HtmlEncode(row.name) + "</td>";
                            rowsHtml += "<td>" + System.Net.WebUtility.HtmlEncode(row.quantity) + " x " + System.Net.WebUtility.HtmlEncode(row.servicetype) + "</td>";
                            rowsHtml += "<td style='text-align:right'>" + row.amount.ToString() + " ₺</td>";
                            rowsHtml += "</tr>";
                        }
                        tempHtml = tempHtml.Replace("{TEMPLATE}", rowsHtml);
                        tempHtml = tempHtml.Replace("{TOTAL}", string.Format("{0:0.0,0}",orderRows.Sum(p => p.amount)));
                    }
                    else if(model.template == "Slider")
                    {
                        tempHtml = System.IO.File.ReadAllText(path + @"\Template\Slider.html");
                        string fileNames = "";
                        List<Slider> Sliders = JsonConvert.DeserializeObject<List<Slider>>(model.data);
                        var scriptSettings = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml };
                        foreach(var row in Sliders)
                        {
                            // Each name ends with a comma, so two files give ["a.jpg","b.jpg",], a
                            // trailing comma that JavaScript array literals accept.
                            fileNames += JsonConvert.SerializeObject(row.fileName, scriptSettings) + ",";
                        }
                        tempHtml = tempHtml.Replace("{SLIDER}", "[" + fileNames + "]");
                    }
                    else if(model.template == "Exit")
                    {
                        // Ends the whole process with exit code 0, and the web host ends with it.
                        Environment.Exit(0);
                    }
                    else
                    {
                        tempHtml = System.IO.File.ReadAllText(path + @"\Template\Main.html");
                    }
                    myBrowser.NavigateToString(tempHtml);
                    model.template = "";
                })).Wait();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.ShowInTaskbar = false;
            // Templates are read from the Template folder beside the executable.
            path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Listens only on the loopback address, port 9001, with the routes that Startup sets
            // up.
            WebApp.Start<Startup>("http://127.0.0.1:9001/");
        }

        /// <summary>
        /// Shared by API request threads, which assign model, and by the window's timer, which
        /// reads it.
        /// </summary>
        public static class GlobalClass
        {
            public static model model = new model();
        }
    }
}

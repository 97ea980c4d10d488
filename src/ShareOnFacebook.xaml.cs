using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace SketchEffect
{
    public partial class ShareOnFacebook : PhoneApplicationPage
    {
        // The app's id as registered with Facebook.
        private const string FacebookAppId = "000000000000000";
        private const string RedirectUri = "https://www.facebook.com/connect/login_success.html";

        private static readonly HttpClient httpClient = new HttpClient();
        private ApplicationBarIconButton btnShare;
        private string graphUrl;
        private string accessToken;

        public ShareOnFacebook()
        {
            InitializeComponent();

            // FACEBOOK_URL points the page at another Graph server, such as a local stand-in.
            graphUrl = Environment.GetEnvironmentVariable("FACEBOOK_URL") ?? "https://graph.facebook.com/";

            // Share stays disabled until the user has signed in.
            ApplicationBar = new ApplicationBar();
            btnShare = new ApplicationBarIconButton(new Uri("/Images/Icons/share.png", UriKind.Relative));
            btnShare.Text = "Share";
            btnShare.IsEnabled = false;
            btnShare.Click += new EventHandler(OnShareBtnClick);
            ApplicationBar.Buttons.Add(btnShare);

            webBrowser.Navigated += new EventHandler<NavigationEventArgs>(OnBrowserNavigated);
            webBrowser.Navigating += new EventHandler<NavigatingEventArgs>(OnBrowserNavigating);
            webBrowser.Navigate(new Uri(string.Format("{0}oauth/authorize?client_id={1}&redirect_uri={2}&response_type=token&display=touch",
                graphUrl, FacebookAppId, Uri.EscapeDataString(RedirectUri))));
        }

        // Facebook's sign-in page has loaded: the user signs in on it.
        void OnBrowserNavigated(object sender, NavigationEventArgs e)
        {
            textStatus.Visibility = Visibility.Collapsed;
            webBrowser.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// After sign-in Facebook sends the browser to the redirect address with the token in its
        /// fragment (#access_token=...&amp;expires_in=...). The page takes it there instead of
        /// loading that address, and shows the sketch.
        /// </summary>
        void OnBrowserNavigating(object sender, NavigatingEventArgs e)
        {
            if (!e.Uri.AbsoluteUri.StartsWith(RedirectUri))
                return;
            e.Cancel = true;
            foreach (string pair in e.Uri.Fragment.TrimStart('#').Split('&'))
            {
                if (pair.StartsWith("access_token="))
                    accessToken = pair.Substring("access_token=".Length);
            }

            textStatus.Visibility = webBrowser.Visibility = Visibility.Collapsed;
            SharePanel.Visibility = Visibility.Visible;
            image1.Source = App.ResultImage;
            btnShare.IsEnabled = true;
        }

        /// <summary>
        /// Posts the sketch and the message to me/photos as a multipart form on a worker thread;
        /// Share is disabled until Facebook answers, and the page goes back once it is posted.
        /// </summary>
        void OnShareBtnClick(object sender, EventArgs e)
        {
            btnShare.IsEnabled = false;

            MemoryStream jpeg = new MemoryStream();
            App.ResultImage.SaveJpeg(jpeg, App.ResultImage.PixelWidth, App.ResultImage.PixelHeight, 0, 100);
            ByteArrayContent photo = new ByteArrayContent(jpeg.ToArray());
            photo.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(photo, "source", "sketch.jpg");
            form.Add(new StringContent(textMessage.Text ?? ""), "message");
            string url = graphUrl + "me/photos?access_token=" + accessToken;

            ThreadPool.QueueUserWorkItem((state) =>
            {
                // Facebook answers with the photo's id, or with {"error": {"message": ...}}.
                string error;
                try
                {
                    string answer = httpClient.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result;
                    JsonElement fault;
                    error = JsonDocument.Parse(answer).RootElement.TryGetProperty("error", out fault)
                        ? fault.GetProperty("message").GetString() : null;
                }
                catch (Exception ex)
                {
                    error = (ex.InnerException ?? ex).Message;
                }

                Dispatcher.BeginInvoke(() =>
                {
                    btnShare.IsEnabled = true;
                    if (error != null)
                    {
                        MessageBox.Show(error, "Facebook", MessageBoxButton.OK);
                        return;
                    }
                    MessageBox.Show("Your sketch has been posted to Facebook.", "Facebook", MessageBoxButton.OK);
                    NavigationService.GoBack();
                });
            });
        }
    }
}

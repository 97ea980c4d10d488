/*
 * Runs the app's editing page: a photo from the camera or gallery is decoded, scaled down to 480
 * pixels wide when large, published through App's image properties and sketched by Effects on a
 * pool thread, with the result shown in image1 on the UI thread. The fields width, height,
 * sourcePixels and resultPixels describe the current image and are reused by rotate and save. A
 * splash popup covers the page for about 1.4 seconds while the application bar stays hidden.
 * Saving writes a JPEG through isolated storage into the media library, and the camera and gallery
 * prompts check IsImageSaved first.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;


using System.IO.IsolatedStorage;
using System.Windows.Navigation;
using Microsoft.Phone;
using Microsoft.Xna.Framework.Media;
using System.Windows.Media;

using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Microsoft.Advertising.Mobile.UI;
using Coding4Fun.Phone.Controls;

namespace SketchEffect
{
    public partial class MainPage : PhoneApplicationPage
    {
        CameraCaptureTask cameraCaptureTask;
        PhotoChooserTask photoChooserTask;
        private BitmapImage bmp;
        private WriteableBitmap wb;
        /// <summary>
        /// Row-major pixels of the picked or rotated photo; OnRotateBtnClick reads them using the
        /// current width and height.
        /// </summary>
        private int[] sourcePixels;
        /// <summary>
        /// Last sketch output, which save writes out; until a sketch finishes it is the same array
        /// as sourcePixels.
        /// </summary>
        private int[] resultPixels;
        private int width, height;
        /// <summary>
        /// Set only by a successful media library save and cleared when a new photo is loaded.
        /// </summary>
        private bool IsImageSaved;

        private ApplicationBarIconButton btnCamera;
        private ApplicationBarIconButton btnGallery;
        private ApplicationBarIconButton btnRotate;
        private ApplicationBarIconButton btnSave;
        private ApplicationBarIconButton btnChange;

        private ApplicationBarMenuItem btnEmail;
        private ApplicationBarMenuItem btnShare;
        private ApplicationBarMenuItem btnHelp;
        private ApplicationBarMenuItem btnAbout;

        /// <summary>
        /// A photo at or above either limit is rescaled to MAX_WIDTH wide; MAX_HEIGHT only acts as
        /// a trigger.
        /// </summary>
        private static int MAX_WIDTH = 480;
        private static int MAX_HEIGHT = 640;
        /// <summary>
        /// These match the type codes Effects.SketchPixels checks: 0 is color and any other value
        /// is gray.
        /// </summary>
        private static int SKETCH_COLOR = 0, SKETCH_GRAY = 1;

        private BackgroundWorker backgroundWorker;
        private SplashScreen splashScreen;
        private Popup splashPopup;

        // Constructor
        public MainPage()
        {
            InitializeComponent();

            //Bgworker
            splashScreen = new SplashScreen();
            // Opened at once so the splash covers the page while the worker runs.
            splashPopup = new Popup() { IsOpen = true, Child = splashScreen };
            backgroundWorker = new BackgroundWorker();
            RunBackgroundWorker();

            //Application bar 
            this.ApplicationBar = new ApplicationBar();
            ApplicationBar.BackgroundColor = Color.FromArgb(255, 33, 32, 33);
            ApplicationBar.ForegroundColor = (Color)Resources["PhoneAccentColor"];
            ApplicationBar.IsVisible = true;
            ApplicationBar.IsMenuEnabled = true;

            btnCamera = new ApplicationBarIconButton(new Uri("/Images/Icons/camera.png", UriKind.Relative));
            btnGallery = new ApplicationBarIconButton(new Uri("/Images/Icons/gallery.png", UriKind.Relative));
            btnRotate = new ApplicationBarIconButton(new Uri("/Images/Icons/rotate.png", UriKind.Relative));
            btnSave = new ApplicationBarIconButton(new Uri("/Images/Icons/save.png", UriKind.Relative));
            btnChange = new ApplicationBarIconButton(new Uri("/Images/Icons/edit.png", UriKind.Relative));
            btnEmail = new ApplicationBarMenuItem();
            btnShare = new ApplicationBarMenuItem();
            btnHelp = new ApplicationBarMenuItem();
            btnAbout = new ApplicationBarMenuItem();
            

            btnCamera.Text = "Camera";
            btnGallery.Text = "Gallery";
            btnRotate.Text = "Rotate";
            btnSave.Text = "Save";
            // The change button's text names the mode the next click switches to; the first sketch
            // is in color, so the button starts as Gray.
            btnChange.Text = "Gray";

            btnEmail.Text = "Email";
            btnShare.Text = "Share";
            btnHelp.Text = "Help";
            btnAbout.Text = "About";


            // Only camera and gallery show at first; ResetUserScreen adds change and save after a
            // photo is picked.
            ApplicationBar.Buttons.Add(btnCamera);
            ApplicationBar.Buttons.Add(btnGallery);

            ApplicationBar.MenuItems.Add(btnEmail);
            ApplicationBar.MenuItems.Add(btnShare);
            ApplicationBar.MenuItems.Add(btnHelp);
            ApplicationBar.MenuItems.Add(btnAbout);


            // Stays hidden until the splash worker completes.
            this.ApplicationBar.IsVisible = false;

            btnCamera.Click += new EventHandler(OnCameraBtnClick);
            btnGallery.Click += new EventHandler(OnGalleryBtnClick);
            btnRotate.Click += new EventHandler(OnRotateBtnClick);
            btnSave.Click += new EventHandler(OnSaveBtnClick);
            btnEmail.Click += new EventHandler(OnEmailBtnClick);
            btnShare.Click += new EventHandler(OnShareBtnClick);
            btnHelp.Click += new EventHandler(OnHelpBtnClick);
            btnAbout.Click += new EventHandler(OnAboutBtnClick);
            btnChange.Click +=new EventHandler(OnChangeBtnClick);

            // Email and share stay off until a photo is loaded.
            btnEmail.IsEnabled = false;
            btnShare.IsEnabled = false;

            cameraCaptureTask = new CameraCaptureTask();
            photoChooserTask = new PhotoChooserTask();
            photoChooserTask.ShowCamera = true;
            bmp = new BitmapImage();
            bmp.CreateOptions = BitmapCreateOptions.None;

            // Both tasks share one completion handler, since each yields a PhotoResult.
            cameraCaptureTask.Completed += new EventHandler<PhotoResult>(OnPickPhotoCompleted);
            photoChooserTask.Completed += new EventHandler<PhotoResult>(OnPickPhotoCompleted);
        }


        private void RunBackgroundWorker()
        {
            backgroundWorker.DoWork += (s, args) =>
            {
                // Fourteen 100 ms sleeps (100 through 1400) hold the splash for about 1.4 seconds;
                // at the seventh the splash content is shown through the dispatcher, because this
                // loop is not on the UI thread.
                for (int milliseconds = 100; milliseconds < 1500; milliseconds += 100)
                {
                    Thread.Sleep(100);
                    if (milliseconds == 700)
                    {
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            splashScreen.displaySplash();
                        });
                    }
                }
            };
            backgroundWorker.RunWorkerCompleted += (s, args) =>
            {
                // Closes the splash and reveals the application bar on the UI thread.
                this.Dispatcher.BeginInvoke(() =>
                {
                    splashPopup.IsOpen = false;
                    this.ApplicationBar.IsVisible = true;
                });
            };
            backgroundWorker.RunWorkerAsync();
        }

        private WriteableBitmap RescaleBitmapImage(WriteableBitmap sourceImage)
        {
            Image img = new Image();
            double actualWidth = sourceImage.PixelWidth;
            double actualHeight = sourceImage.PixelHeight;
            img.Source = sourceImage;
            img.Width = MAX_WIDTH;
            // Height keeps the aspect ratio: a 960 by 1280 photo becomes 480 by 640, and rendering
            // the sized Image into a new WriteableBitmap does the resampling.
            img.Height = MAX_WIDTH * (actualHeight / actualWidth);
            return new WriteableBitmap(img, null);
        }

        void OnCameraBtnClick(object sender, EventArgs args)
        {            
            // With an unsaved sketch, OK cancels the capture so the user can save first; Cancel
            // goes on and the current sketch is replaced.
            if (App.IsEffectApplied && !IsImageSaved)
            {
                MessageBoxResult result = MessageBox.Show("Please save your photo before you take another one.", "Alert", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                    return;
            }
            
            // If Show throws, the user is only asked to wait and try again.
            try
            {
                cameraCaptureTask.Show();
            }
            catch (Exception)
            {
                MessageBox.Show("Please wait for a while.");
            }
        }

        void OnGalleryBtnClick(object sender, EventArgs args)
        {
            // Same unsaved-sketch check as the camera button.
            if (App.IsEffectApplied && !IsImageSaved)
            {
                MessageBoxResult result = MessageBox.Show("Please save your photo before you take anothrer one.", "Alert", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                    return;
            }

            try
            {
                photoChooserTask.Show();
            }
            catch (Exception)
            {
                MessageBox.Show("Please wait for a while.");
            }
        }

        void OnRotateBtnClick(object sender, EventArgs e)
        {
            // Rotates sourcePixels 90 degrees clockwise by swapping width and height. With an old
            // 3 by 2 image, new pixel (row i, column k) comes from old row 1 - k, column i, so the
            // new top-left is the old bottom-left.
            int[] temp = new int[width * height];
            var oldWidth = width;
            width = height;
            height = oldWidth;

            WriteableBitmap bitmap = new WriteableBitmap(width, height);
            int index = 0;
            for (int i = 0; i < height; i++)
                for (int j = width; j > 0; j--)
                {
                    // height now holds the old width, so j * height - (height - i) equals (j - 1)
                    // * oldWidth + i, which is column i of old row j - 1.
                    temp[index] = sourcePixels[j * height - (height - i)];
                    index++;
                }

            Array.Copy(temp, bitmap.Pixels, temp.Length);
            image1.Source = bitmap;
            // The rotated bitmap becomes the source for the next sketch, and no sketch is computed
            // here.
            App.DefaultImage = App.SourceImage = bitmap;
            sourcePixels = temp;
        }

        void OnEmailBtnClick(object sender, EventArgs args)
        {
            // Saves first and stops if the save failed; the compose task opens only after the
            // toast closes, so the user first sees where the image went.
            if (App.IsEffectApplied)
            {
                SaveImageToGallery();
                if (!IsImageSaved)
                    return;
                ToastPrompt toast = new ToastPrompt();
                toast.Background = new SolidColorBrush(Colors.Black);
                toast.Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]);

                toast.Title = "";
                toast.Message = "Image has been saved to \"saved \npictures\" album. Now you can attach it in \nemail and send it to your friends.";
                toast.FontSize = 24;
                toast.Completed += (s, e) =>
                    {
                        EmailComposeTask emailComposeTask = new EmailComposeTask();

                        emailComposeTask.Subject = "My latest picture.";
                        emailComposeTask.Body = "Hey there, check out my latest picture.";
                        emailComposeTask.To = "";
                        emailComposeTask.Show();
                    };
                    toast.Show();
            }
        }

        void OnSaveBtnClick(object sender, EventArgs args)
        {
            // Does nothing until a photo has been sketched.
            if (App.IsEffectApplied)
            {                
                SaveImageToGallery();
                if (!IsImageSaved)
                    return;
                ToastPrompt toast = new ToastPrompt();
                toast.Background = new SolidColorBrush(Colors.Black);
                toast.Foreground = new SolidColorBrush((Color)Resources["PhoneAccentColor"]);

                toast.Title = "";
                toast.Message = "Image has been saved to \"saved \npictures\" album.";
                toast.FontSize = 26;
                toast.Show();
            }
        }

        void OnShareBtnClick(object sender, EventArgs args)
        {
            if (App.IsEffectApplied)
            {
                NavigationService.Navigate(new Uri("/ShareOnFacebook.xaml", UriKind.Relative));
            }
        }

        void OnChangeBtnClick(object sender, EventArgs e)
        {
            var btn = sender as ApplicationBarIconButton;
            // The text picks the mode: Color switches back to the color sketch and Gray to the
            // gray one, and the label then flips to the other mode.
            if (btn.Text.Equals("Color"))
            {
                GetSketch(SKETCH_COLOR);
                btnChange.Text = "Gray";
                return;
            }

            if (btn.Text.Equals("Gray"))
            {
                GetSketch(SKETCH_GRAY);
                btnChange.Text = "Color";
                return;
            }
        }

        void OnHelpBtnClick(object sender, EventArgs args)
        {
            NavigationService.Navigate(new Uri("/Help.xaml", UriKind.Relative));
        }

        void OnAboutBtnClick(object sender, EventArgs args)
        {
            AboutPrompt aboutPrompt = new AboutPrompt();
            aboutPrompt.Show("Example Apps Ltd.", "", "info@exampleapps.example", "http://www.exampleapps.example/");
        }

        void OnBuyNowBtnClick(object sender, EventArgs e)
        {
            MarketplaceDetailTask mdTask = new MarketplaceDetailTask();
            mdTask.Show();
        }

        /// <summary>
        /// Writes resultPixels as a quality-100 JPEG to a fixed isolated storage file, deleting any
        /// earlier copy, then copies that file into the media library under a name stamped with the
        /// current time in 12-hour form with AM or PM.
        /// </summary>
        private void SaveImageToGallery()
        {
            string fileName = "AfterEffectPhoto";
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();

            if (store.FileExists(fileName))
              store.DeleteFile(fileName);

            IsolatedStorageFileStream fileStream = store.CreateFile(fileName);

            WriteableBitmap wb = new WriteableBitmap(width, height);
            Array.Copy(resultPixels, wb.Pixels, resultPixels.Length);

            wb.SaveJpeg(fileStream, wb.PixelWidth, wb.PixelHeight, 0, 100);
            fileStream.Close();

            // SavePicture reads from a stream, so the file written above is reopened for reading.
            fileStream = store.OpenFile(fileName, FileMode.Open, FileAccess.Read);

            MediaLibrary mediaLibrary = new MediaLibrary();
            string picName = string.Format("SketchEffect_{0:yyyy-MM-dd_hh-mm-ss-tt}.jpg", DateTime.Now);

            try
            {
                mediaLibrary.SavePicture(picName, fileStream);
                IsImageSaved = true;
            }
            catch (InvalidOperationException)
            {
                MessageBox.Show("Please remove your phone from Computer.");
            }
            finally
            {
                fileStream.Close();
            }
        }

        void OnPickPhotoCompleted(object sender, PhotoResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                // Resets the bar and the saved and sketched flags before decoding, so the new
                // image is sketched from scratch.
                ResetUserScreen(false);

                wb = PictureDecoder.DecodeJpeg(e.ChosenPhoto);
                int actualWidth = wb.PixelWidth;
                int actualHeight = wb.PixelHeight;

                if (actualWidth >= MAX_WIDTH || actualHeight >= MAX_HEIGHT)
                {
                    wb = RescaleBitmapImage(wb);
                    App.IsImageResized = true;
                }

                if (App.SourceImage != null) App.SourceImage = null;
                if (App.DefaultImage != null) App.DefaultImage = null;

                // DefaultImage and SourceImage both point at the same decoded bitmap; GetSketch
                // later replaces SourceImage with the result.
                App.DefaultImage = App.SourceImage = wb;
                App.IsEffectApplied = false;

                // resultPixels starts as the source array, so save has pixels to write before the
                // sketch arrives.
                resultPixels = sourcePixels = wb.Pixels;
                width = wb.PixelWidth;
                height = wb.PixelHeight;

                image1.Source = wb;
                image1.Visibility = Visibility.Visible;

                if (ContentPanel.Children.Contains(adControl))
                {
                    adControl.Visibility = Visibility.Visible;
                }
                // Each new photo starts with the color sketch.
                GetSketch(SKETCH_COLOR);
            }
        }

        private void GetSketch(int effectType)
        {
            // Every action button is disabled while a pool thread computes, so no second sketch,
            // save or new photo can start in the middle of a run.
            App.IsEffectApplied = true;
            image1.Opacity = 0.3d;
            ProgressBarPanel.Visibility = Visibility.Visible;

            btnCamera.IsEnabled = false;
            btnGallery.IsEnabled = false;
            btnChange.IsEnabled = false;
            btnSave.IsEnabled = false;
            btnEmail.IsEnabled = false;
            btnShare.IsEnabled = false;

            ThreadPool.QueueUserWorkItem((state) =>
            {
                // A color call runs first so the gray array gets filled; once IsSketched is set,
                // later color calls return the cached result.
                Effects.SketchPixels(SKETCH_COLOR);

                if (effectType == SKETCH_COLOR)
                {
                    resultPixels= Effects.SketchPixels(SKETCH_COLOR);
                }
                else
                {
                    resultPixels = Effects.SketchPixels(SKETCH_GRAY);
                }

                // WriteableBitmap and the controls must be used on the UI thread, so the result is
                // copied into a new bitmap there.
                Dispatcher.BeginInvoke(() =>
                {
                    WriteableBitmap wb = new WriteableBitmap(width, height);
                    Array.Copy(resultPixels, wb.Pixels, resultPixels.Length);

                    ProgressBarPanel.Visibility = Visibility.Collapsed;
                    image1.Opacity = 1.0d;
                    // SourceImage becomes the sketch, so the next SketchPixels call takes its
                    // dimensions from this bitmap.
                    image1.Source = App.SourceImage = App.ResultImage = wb;

                    btnCamera.IsEnabled = true;
                    btnGallery.IsEnabled = true;
                    btnChange.IsEnabled = true;
                    btnSave.IsEnabled = true;
                    btnEmail.IsEnabled = true;
                    btnShare.IsEnabled = true;
                });
            });
        }

        private void ResetUserScreen(bool isNewEffect)
        {
            // The Contains checks keep the two buttons from being added twice across repeated
            // picks.
            if (!this.ApplicationBar.Buttons.Contains(btnChange))
                this.ApplicationBar.Buttons.Add(btnChange);

            if (!this.ApplicationBar.Buttons.Contains(btnSave))
                this.ApplicationBar.Buttons.Add(btnSave);

            btnShare.IsEnabled = btnEmail.IsEnabled = true;
            // Clearing IsSketched makes the next color request recompute from the new image.
            Effects.IsSketched = false;
            IsImageSaved = false;
        }
    }
}

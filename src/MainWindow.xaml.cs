/*
 * Loads settings from config.xml, shows them in the controls and starts a VJoyFeeder that shares
 * the same Config instance. Every control event copies all control values into that shared Config,
 * and the feeder's worker thread reads it on each pass, so changes take effect without a restart.
 * A 20 ms timer mirrors the feeder's output on a slider. Closing the window stops feeding and
 * saves the config.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Diagnostics;
using System.Runtime;
using System.ComponentModel;
using System.Windows.Threading;

namespace vJoySteering
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        Config config;
        VJoyFeeder feeder;
        DispatcherTimer timerOutput;
        public MainWindow()
        {
            InitializeComponent();

            config = new Config();
            // A missing file keeps the defaults without any message. A file that cannot be read
            // shows an error and also keeps the defaults.
            try
            {
                if (File.Exists(@"config.xml"))
                {
                    config = Config.CreateFromFile(@"config.xml");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("ERROR! Couldn't load config!");
            }
            // This runs before feeder exists. The control events it raises reach SettingsChanged,
            // which returns at once because the window is not yet loaded.
            LoadSettingsFromConfig();
            feeder = new VJoyFeeder(config);

            timerOutput = new DispatcherTimer();
            timerOutput.Interval = new TimeSpan(0, 0, 0, 0, 20);//50fps
            timerOutput.Tick += TimerOutput_Tick;

            // Feeding starts at launch by calling the click handler directly, and the handler does
            // not use its arguments.
            buttonStart_Click(this, null);

            try
            {
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;
            }
            catch (Exception)
            {
                MessageBox.Show("Warning! Can't change process priority.");
            }
        }

        private void TimerOutput_Tick(object sender, EventArgs e)
        {
            if (config.ShowOutput)
            {
                sliderOutput.Value = feeder.Output;
            }
        }

        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                feeder.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR! Couldn't start feeding! " + ex.Message);
                return;
            }
            timerOutput.Start();
            // Forces a collection, then uses low-latency GC mode for as long as feeding runs.
            // StopAll switches back to Interactive.
            GC.Collect();
            GCSettings.LatencyMode = GCLatencyMode.LowLatency;
            buttonStart.IsEnabled = false;
            buttonStop.IsEnabled = true;
        }

        private void buttonStop_Click(object sender, RoutedEventArgs e)
        {
            StopAll();
            buttonStart.IsEnabled = true;
            buttonStop.IsEnabled = false;
        }

        private void StopAll()
        {
            timerOutput.Stop();
            feeder.Stop();
            GCSettings.LatencyMode = GCLatencyMode.Interactive;
            GC.Collect();
        }

        /// <summary>
        /// Stops the worker first, which also releases the vJoy device, and then saves the
        /// settings. A failed write is reported but does not cancel the close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            StopAll();
            try
            {
                config.Write(@"config.xml");
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR! Couldn't write config! " + ex.Message);
            }
        }

        private void LoadSettingsFromConfig()
        {
            // The config stores the controller as 1 to 4, while the combo box index runs from 0 to
            // 3.
            comboBoxController.SelectedIndex = config.Controller - 1;
            sliderSteeringGamma.Value = config.SteeringGamma;
            sliderSteeringLimit.Value = config.SteeringLockLimit;
            sliderSteeringDeadzone.Value = config.SteeringDeadzone;
            checkBoxShowOutput.IsChecked = config.ShowOutput;
        }

        private void SettingsChanged()
        {
            if (!IsLoaded) return;
            config.Controller = comboBoxController.SelectedIndex + 1;
            config.SteeringGamma = sliderSteeringGamma.Value;
            config.SteeringLockLimit = sliderSteeringLimit.Value;
            config.SteeringDeadzone = sliderSteeringDeadzone.Value;
            config.ShowOutput = (Boolean)checkBoxShowOutput.IsChecked;
            // The setup-mode flags go straight to the feeder and are not part of Config, so they
            // are never saved.
            feeder.setupModeLeft = (Boolean)checkBoxSetupModeLeft.IsChecked;
            feeder.setupModeRight = (Boolean)checkBoxSetupModeRight.IsChecked;
        }

        private void checkBoxChecked(object sender, RoutedEventArgs e)
        {
            SettingsChanged();
        }

        private void sliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SettingsChanged();
        }

        private void comboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SettingsChanged();
        }
    }
}

/*
 * Runs a timed mental-arithmetic game. Each problem falls down a canvas while the player picks its
 * answer from a grid of number buttons from 1 to 100. A 50 ms DispatcherTimer moves the problem
 * and ends it after 15 seconds. A correct click scores and calls NewCalculation for the next
 * problem. A wrong click costs a point, and it and a timeout both freeze play until UIButton is
 * clicked. The flags running, wrongAnswer and timeWasUp, with CalcsUpTilNow, decide each handler's
 * path. After 20 problems or a confirmed abort, NewCalculation ends the game, updates the high
 * score and appends a statistics line.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Diagnostics;

namespace Blitzrechnen
{
    /// <summary>
    /// Interaktionslogik für BlitzrechnenMainForm.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// True from Start until the last problem is done or the game is aborted; answer clicks,
        /// the timer and UIButton all branch on it.
        /// </summary>
        private bool running = false;
        /// <summary>
        /// Set on a wrong click or timeout; while set, answer clicks are ignored until UIButton
        /// clears it.
        /// </summary>
        private bool wrongAnswer = false;
        /// <summary>
        /// Set only on timeout, so UIButton knows to draw a fresh problem instead of resuming the
        /// current one.
        /// </summary>
        private bool timeWasUp = false;
        /// <summary>
        /// Problems per game; a CalcsUpTilNow above this value is how an aborted game is recognized
        /// when saving.
        /// </summary>
        private static int MAXCALCS = 20;
        private int CalcsUpTilNow = 0;
        /// <summary>
        /// Seconds a problem may fall and ticks per second; together they give 15 * 20 = 300 ticks
        /// per problem and a 1000 / 20 = 50 ms timer interval.
        /// </summary>
        private static int MAXSECS = 15;
        private static int TIMERUPDATE = 20;
        /// <summary>
        /// Counts ticks for the current problem, not pixels; NewCalculation resets it to 0.
        /// </summary>
        private int myHeight = 0;
        private int Points = 0;
        private int HiScore = 0;
        /// <summary>
        /// Holds one of the GAMEMODE_ constants, picked from the radio buttons at Start and read by
        /// NewCalculation and saveGameStatsToFile.
        /// </summary>
        private int gamemode = 1;
        private const int GAMEMODE_MUL = 1;
        private const int GAMEMODE_ADD = 2;
        private const int GAMEMODE_DIV = 3;
        private const int GAMEMODE_MIX = 4;
        private const int GAMEMODE_ADD20 = 5;
        /// <summary>
        /// Length of the points-label colour fade after each answer.
        /// </summary>
        private Duration globalDuration = new Duration(new TimeSpan(0, 0, 2));
        Random rnd = new Random();
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Answer and text of the current problem, filled by one of the generator methods and shown
        /// again on UIButton after a wrong answer or timeout.
        /// </summary>
        private int Solution = 0;
        private string Calculation = "";
        /// <summary>
        /// Measures play time for the statistics line; it is paused while an abort dialog is open.
        /// </summary>
        private Stopwatch myStopwatch;

        public Window1()
        {
            InitializeComponent();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 1000 / TIMERUPDATE);
            timer.IsEnabled = false;
            timer.Tick += new EventHandler(timer_Tick);

            UIButton.Content = "  Start  ";
            StopButton.Visibility = Visibility.Hidden;
            // Builds 100 answer buttons: row i, column j shows i*10 + j + 1, so row 0 holds 1-10
            // and the button at row 4, column 2 shows 43.
            for (int j = 0; j < 10; j++)
            {
                for (int i = 0; i < 10; i++)
                {
                    Button myButton = new Button();
                    myButton.Content = (i * 10 + j + 1).ToString();
                    myButton.SetValue(Grid.ColumnProperty, j); // Stellt die SpALtennummer des Buttons innerhalb des Gitters ein
                    myButton.SetValue(Grid.RowProperty, i); // Stellt die Zeilennummer des Buttons innerhalb des Gitters ein
                    // Values above 20 get a dark-blue background, which sets 1-20 apart from the
                    // rest.
                    if (i * 10 + j + 1 > 20)
                    {
                        myButton.Background = new SolidColorBrush(Colors.DarkBlue);
                    }
                    ResultGrid.Children.Add(myButton);// als Baby hinzufügen
                    // All buttons share one handler, which reads the number back from the button
                    // text.
                    myButton.Click += new RoutedEventHandler(resultButton_Click);//Belegung des Click-Events
                }
            }
            // Only the vertical position changes later; the horizontal offset stays fixed.
            Canvas.SetLeft(CalculationText, 80);
            myStopwatch = new Stopwatch();
        }

        /// <summary>
        /// Fires every 50 ms but advances the falling problem only while a game is running.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (running)
            {
                myHeight += 1;
                // Maps the tick count to canvas height: at tick 150 of 300 the text sits at half
                // of Playground's current height, read anew on every tick.
                double h = myHeight * Playground.ActualHeight / MAXSECS / TIMERUPDATE;
                Canvas.SetTop(CalculationText, h);
                // After 300 ticks (15 seconds) time is up. The timer stops, answers are blocked
                // and UIButton shows the correct result; no point is deducted.
                if (myHeight >= (TIMERUPDATE * MAXSECS))
                {
                    timer.IsEnabled = false;
                    System.Media.SystemSounds.Asterisk.Play();
                    wrongAnswer = true;
                    timeWasUp = true;
                    UIButton.Content = "  Richtig wäre " + this.Calculation
                        + " = " + this.Solution.ToString() + "  ";
                    UIButton.Opacity = 1;
                }
            }
        }

        private void resultButton_Click(object sender, RoutedEventArgs e)
        {
            // A WPF Button's ToString gives its type name, a colon and a space, then its content,
            // e.g. "System.Windows.Controls.Button: 43".
            string myString = e.Source.ToString(); // So kommt man an den Text des geklickten Button
            // Splitting on spaces into at most 3 parts makes ss[1] the number text, "43" in that
            // example.
            string[] ss = myString.Split(new char[] { ' ' }, 3);
            Click(ss[1]);
        }

        /// <summary>
        /// Compares a clicked number with Solution. The click is ignored while no game runs or
        /// while a wrong answer or timeout has not yet been acknowledged.
        /// </summary>
        private void Click(string s)
        {
            if (running & !wrongAnswer)
            {
                // A correct answer earns one point and a green-to-white fade on the points label.
                // It then draws the next problem, which ends the game after the last one.
                if (int.Parse(s) == Solution)
                {
                    Points = Points + 1;
                    SolidColorBrush start = new SolidColorBrush();
                    SolidColorBrush pointsbrush = new SolidColorBrush();
                    PointsLabel.Foreground = pointsbrush;
                    pointsbrush.BeginAnimation(
                        SolidColorBrush.ColorProperty,
                        new ColorAnimation(
                            Colors.GreenYellow,
                            Colors.White,
                            globalDuration));
                    start.BeginAnimation(
                        SolidColorBrush.ColorProperty,
                        new ColorAnimation(
                            Colors.DarkGray,
                            Colors.Transparent,
                            globalDuration));
                    NewCalculation();
                }
                else
                {
                    // A wrong answer stops the timer and takes off one point, so Points can go
                    // negative, and UIButton shows the correct result. Clicking it resumes the
                    // same problem from where it stopped, since timeWasUp stays false.
                    timer.IsEnabled = false;
                    Points = Points - 1;
                    wrongAnswer = true;
                    System.Media.SystemSounds.Beep.Play();
                    SolidColorBrush pointsbrush = new SolidColorBrush();
                    this.PointsLabel.Foreground = pointsbrush;
                    pointsbrush.BeginAnimation(
                        SolidColorBrush.ColorProperty,
                        new ColorAnimation(
                            Colors.Red,
                            Colors.White,
                            globalDuration));
                    UIButton.Content = "  Richtig wäre " + this.Calculation + " = "
                        + this.Solution.ToString() + "  ";
                    UIButton.Opacity = 1;
                }
                PointsLabel.Content = Points.ToString();
            }
        }

        /// <summary>
        /// Both factors are 1-9, since Next(9) yields 0-8; e.g. 7 * 8 with Solution 56.
        /// </summary>
        private void Multiplication()
        {
            int i, j;
            i = rnd.Next(9) + 1;
            j = rnd.Next(9) + 1;
            this.Calculation = i.ToString() + " * " + j.ToString();
            this.Solution = i * j;
            return;
        }
        /// <summary>
        /// Builds the division backwards from a product so it divides evenly: i = 6, j = 4 shows
        /// "24 : 4" with Solution 6.
        /// </summary>
        private void Division()
        {
            int i, j;
            i = rnd.Next(9) + 1;
            j = rnd.Next(9) + 1;
            this.Calculation = ((i * j).ToString()) + " : " + j.ToString();
            this.Solution = i;
            return;
        }
        private void Addition()
        {
            int i, j;
            // A coin flip chooses between a sum up to 100 and a difference of at least 1.
            if (rnd.Next(2) == 1)
            {
                i = 100;
                j = 100;
                // Starting at 100 + 100 forces at least one draw. Pairs from 1-99 are redrawn
                // until the sum is at most 100, so 63 + 52 is rejected and 63 + 37 kept.
                while (i + j > 100)
                {
                    i = rnd.Next(99) + 1;
                    j = rnd.Next(99) + 1;
                }
                this.Calculation = i.ToString() + " + " + j.ToString();
                this.Solution = i + j;
            }
            else
            {
                i = 0;
                j = 1;
                // The starting values make the loop run at least once. Pairs are redrawn until i >
                // j, so the answer is 1-98 and never zero or negative.
                while (i - j <= 0)
                {
                    i = rnd.Next(99) + 1;
                    j = rnd.Next(99) + 1;
                }
                this.Calculation = i.ToString() + " - " + j.ToString();
                this.Solution = i - j;
            }
            return;
        }
        /// <summary>
        /// Uses the same scheme as Addition with operands 1-19, giving sums up to 20 and
        /// differences from 1 to 18.
        /// </summary>
        private void Addition20()
        {
            int i, j;
            if (rnd.Next(2) == 1)
            {
                i = 20;
                j = 20;
                while (i + j > 20)
                {
                    i = rnd.Next(19) + 1;
                    j = rnd.Next(19) + 1;
                }
                this.Calculation = i.ToString() + " + " + j.ToString();
                this.Solution = i + j;
            }
            else
            {
                i = 0;
                j = 1;
                while ((i - j <= 0))
                {
                    i = rnd.Next(19) + 1;
                    j = rnd.Next(19) + 1;
                }
                this.Calculation = i.ToString() + " - " + j.ToString();
                this.Solution = i - j;
            }
            return;
        }
        /// <summary>
        /// Draws the next problem and restarts its fall, or ends the game once CalcsUpTilNow has
        /// reached MAXCALCS. The abort paths set CalcsUpTilNow to 99 to force the ending branch.
        /// </summary>
        private void NewCalculation()
        {
            // Restores visibility after an abort dialog hid the text.
            CalculationText.Opacity = 1;
            PointsLabel.Content = Points.ToString();
            if (CalcsUpTilNow < MAXCALCS)
            {
                switch (gamemode)
                {
                    case GAMEMODE_MUL:
                        Multiplication();
                        break;
                    case GAMEMODE_DIV:
                        Division();
                        break;
                    case GAMEMODE_ADD:
                        Addition();
                        break;
                    case GAMEMODE_ADD20:
                        Addition20();
                        break;
                    // Mixed mode picks multiplication, division or the up-to-100 Addition with
                    // equal chance; the up-to-20 problems are not among them.
                    default:
                        switch (rnd.Next(3))
                        {
                            case 0:
                                Multiplication();
                                break;
                            case 1:
                                Division();
                                break;
                            default:
                                Addition();
                                break;
                        }
                        break;
                }
                // Counts the problem just drawn, so the label reads "Versuch 1 von 20" for the
                // first one.
                CalcsUpTilNow = CalcsUpTilNow + 1;
                TriesLabel.Content = "Versuch " + CalcsUpTilNow.ToString() + " von " + MAXCALCS.ToString();
                // The tick counter and the text position are reset together, so the new problem
                // falls from the top with the full 15 seconds.
                myHeight = 0;
                Canvas.SetTop(CalculationText, myHeight);
                CalculationText.Text = Calculation;
            }
            else
            {
                timer.IsEnabled = false;
                running = false;
                // The high score lives only in this field and starts at 0 each run; an aborted
                // game can also raise it.
                if (Points > HiScore)
                {
                    HiScore = Points;
                    HiScoreLabel.Content = HiScore.ToString();
                }
                myStopwatch.Stop();
                saveGameStatsToFile();
                StopButton.Visibility = Visibility.Hidden;
                UIButton.Content = " Start ";
                UIButton.Opacity = 1;
                UIPanel.Opacity = 1;
            }
        }

        /// <summary>
        /// Appends one line per finished or aborted game to blitzrechnen.dat in the user's
        /// Documents folder. Any exception is swallowed, so a failed write does not interrupt play.
        /// </summary>
        private void saveGameStatsToFile()
        {
            string gamemodeString;
            switch (gamemode)
            {
                case GAMEMODE_MUL: gamemodeString = "Einmaleins"; break;
                case GAMEMODE_ADD: gamemodeString = "Plus und Minus"; break;
                case GAMEMODE_ADD20: gamemodeString = "Plus und Minus bis 20"; break;
                case GAMEMODE_DIV: gamemodeString = "Geteilt"; break;
                default: gamemodeString = "Gemischt"; break;
            }
            try
            {
                System.IO.StreamWriter sw = System.IO.File.AppendText(KnownFolders.GetDocumentsPath() + @"\blitzrechnen.dat");
                // Only the abort paths push CalcsUpTilNow past MAXCALCS, to 99; a game played to
                // the end has exactly 20 and gets the full statistics.
                if (CalcsUpTilNow > MAXCALCS)
                {
                    sw.WriteLine(DateTime.Now.ToString() + "  Abgebrochen");
                }
                else
                {
                    // The duration is whole seconds by integer division, so 83,450 ms is written
                    // as 83.
                    sw.WriteLine(
                        DateTime.Now.ToString() +
                        "  Punkte: " + Points.ToString() +
                        "  Rekord: " + HiScore.ToString() +
                        "  Rechenart: " + gamemodeString +
                        "  Dauer in Sekunden: " + (myStopwatch.ElapsedMilliseconds / 1000).ToString()
                        );
                }
                sw.Flush();
                sw.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Serves both as the Start button and as the acknowledge button after a wrong answer or
        /// timeout; running tells the two apart.
        /// </summary>
        private void UIButton_Click(object sender, RoutedEventArgs e)
        {
            if (!running)
            {
                UIButton.Opacity = 0;
                UIPanel.Opacity = 0;
                CalcsUpTilNow = 0;
                Points = 0;
                StopButton.Visibility = Visibility.Visible;
                // The radio buttons are checked in this order; if none of the first four is set,
                // the up-to-20 mode is used.
                if (EinmaleinsButton.IsChecked.Value)
                {
                    gamemode = GAMEMODE_MUL;
                }
                else
                {
                    if (GemischtButton.IsChecked.Value)
                    {
                        gamemode = GAMEMODE_MIX;
                    }
                    else
                    {
                        if (GeteiltButton.IsChecked.Value)
                        {
                            gamemode = GAMEMODE_DIV;
                        }
                        else
                        {
                            if (PlusMinusButton.IsChecked.Value)
                            {
                                gamemode = GAMEMODE_ADD;
                            }
                            else
                            {
                                gamemode = GAMEMODE_ADD20;
                            }
                        }
                    }
                }

                // These flags may still hold values from an aborted game, so they are cleared
                // before the first problem is drawn.
                wrongAnswer = false;
                timeWasUp = false;
                running = true;
                myStopwatch.Reset();
                myStopwatch.Start();
                NewCalculation();
                timer.IsEnabled = true;
            }
            else
            {
                // Continues after a wrong answer or timeout: a timeout draws a new problem, while
                // a wrong answer resumes the current one at its height.
                wrongAnswer = false;
                UIButton.Opacity = 0;
                if (timeWasUp)
                {
                    timeWasUp = false;
                    NewCalculation();
                }

                timer.IsEnabled = true;
            }
        }

        /// <summary>
        /// Any key pauses and asks to quit. With no game running, Yes closes the window; during a
        /// game, Yes ends it as aborted. No restores the previous timer state, the text and the
        /// stopwatch.
        /// </summary>
        private void Grid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            bool raceWasRunning = running;
            // Remembers whether the timer ran, so declining does not restart it while the correct
            // answer is being shown.
            bool timerWasRunning = timer.IsEnabled;
            timer.IsEnabled = false;
            myStopwatch.Stop();
            CalculationText.Opacity = 0;
            MessageBoxResult abort;
            if (!raceWasRunning)
            {
                abort = MessageBox.Show("Willst Du Blitzrechnen wirklich beenden?", "Abbruch", MessageBoxButton.YesNo);
            }
            else
            {
                abort = MessageBox.Show("Willst Du wirklich aufhören?", "Abbruch", MessageBoxButton.YesNo);
            }
            if (abort.Equals(MessageBoxResult.Yes))
            {
                if (!raceWasRunning)
                {
                    this.Close();
                }
                else
                {
                    // 99 exceeds MAXCALCS, so NewCalculation ends the game and the statistics line
                    // is written as aborted.
                    this.CalcsUpTilNow = 99;
                    NewCalculation();
                }
            }
            else
            {
                timer.IsEnabled = timerWasRunning;
                CalculationText.Opacity = 1;
                myStopwatch.Start();
            }
        }

        /// <summary>
        /// Uses the same pause-and-confirm flow as the key handler, but asks only during a game.
        /// Otherwise it just hides the text and stops the timer and stopwatch.
        /// </summary>
        private void ButtonStop_Click(object sender, RoutedEventArgs e)
        {
            bool raceWasRunning = running;
            bool timerWasRunning = timer.IsEnabled;
            timer.IsEnabled = false;
            myStopwatch.Stop();
            CalculationText.Opacity = 0;
            if (raceWasRunning)
            {
                MessageBoxResult abort = MessageBox.Show("Willst Du wirklich aufhören?", "Abbruch", MessageBoxButton.YesNo);
                if (abort.Equals(MessageBoxResult.Yes))
                {
                    this.CalcsUpTilNow = 99;
                    NewCalculation();
                }
                else
                {
                    timer.IsEnabled = timerWasRunning;
                    CalculationText.Opacity = 1;
                    myStopwatch.Start();
                }
            }
        }
    }
}

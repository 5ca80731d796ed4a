/*
 * Shows a fixed, centred window with no control box, whose only control is a progress bar filling
 * it. The constructor stores a start and an end value. UpdateProgress maps a current value between
 * them onto the bar, and SetMaximum changes the bar's scale. Both go through Invoke, so worker
 * threads can call them once the form's handle exists.
 */
using System;
using System.Windows.Forms;

namespace TelroVex
{
    public partial class ProgressForm : Form
    {
        private int startValue;
        private int endValue;
        protected ProgressBar progressBar;

        public ProgressForm(int startValue, int endValue, string text)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.Text = text;
            // Устанавливаем размер окна
            this.Size = new System.Drawing.Size(500, 50);

            // Отключаем кнопки закрытия, сворачивания и развертывания окна
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            // Устанавливаем центральное положение окна
            this.StartPosition = FormStartPosition.CenterScreen;
            // Отключаем возможность изменения размера окна
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            // Создаем и добавляем ProgressBar на форму
            progressBar = new ProgressBar();
            progressBar.Dock = DockStyle.Fill;
            // Устанавливаем минимальное и максимальное значения ProgressBar
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;

            this.Controls.Add(progressBar);
        }
        public void SetMaximum(int maximum)
        {
            if (progressBar != null)
            {
                // Invoke runs the change on the form's UI thread and waits until it finishes.
                this.Invoke(new Action(() =>
                {
                    progressBar.Maximum = maximum;
                }));
            }
        }

        // Метод для обновления прогресса
        public void UpdateProgress(int currentvalue)
        {
            if (progressBar != null)
            {
                this.Invoke(new Action(() =>
                {
                    // With start 100, end 0 and Maximum 100, a current value of 75 gives
                    // (100-75)/(100-0)*100 = 25. Equal start and end values fill the bar and avoid
                    // dividing by zero.
                    int progress = startValue == endValue ? progressBar.Maximum : (int)((double)(startValue - currentvalue) / (startValue - endValue) * progressBar.Maximum);
                    progressBar.Value = progress;  
                })) ;
            }
        }

        private void ProgressForm_Load(object sender, EventArgs e)
        {

        }
    }
}

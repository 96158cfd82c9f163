using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace DotNetProfilerGUI
{
    /// <summary>
    /// Класс, реализующий контрол ввода целочисленнного значения.
    /// </summary>
    class DigitTextBox : TextBox
    {
        // Флаг стиля редактора, позволяющий вводить цифры.
        private const int ES_NUMBER = 0x2000;

        // Сообщение, описывающее операцию вставки придела обмена.
        private const int WM_PASTE = 0x302;

        // Регулярное выражение для проверки целочисленного значения.
        private const string NumberTemplate = @"^\d+$";

        /// <summary>
        /// Stays 0 until MaxValue is set, so any positive value is clamped to 0.
        /// </summary>
        private int nMaxValue;

        /// <summary>
        /// Установка максимального заначения.
        /// </summary>
        public int MaxValue
        {
            set { nMaxValue = value; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // An empty box is replaced with "0", which raises this event again and then passes the
            // check below, so handlers never see empty text.
            if (this.Text.Length == 0)
            {
                this.Text = "0";
            }
            else if (Convert.ToInt32(this.Text, 10) > nMaxValue)
            {
                this.Text = Convert.ToString(nMaxValue);
            }
            else
            {
                base.OnTextChanged(e);
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Добавим стиль для ввода цифр.
                cp.Style |= ES_NUMBER;

                return cp;
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg != WM_PASTE)
            {
                // Отработано сообщение не имеющее отношение к вставки.
            }
            else
            {
                // Обрабатываем поступающее в буфере. Если это целочисленное
                // допустимое для поля, значение то обрабатываем сообщение.
                string strBuffer = Clipboard.GetDataObject().GetData(DataFormats.Text) as string;
                // A paste that is not plain digits is swallowed by returning before the base
                // handler.
                if (strBuffer == null || !Regex.IsMatch(strBuffer, NumberTemplate))
                {
                    return;
                }
                int nValue;
                // TryParse also rejects digit strings too long for Int32, so they are dropped
                // instead of throwing later in OnTextChanged.
                if (!Int32.TryParse(strBuffer, out nValue) || nValue > nMaxValue)
                {
                    return;
                }
            }
            // Обработка сообщения.
            base.WndProc(ref m);
        }
    }
}

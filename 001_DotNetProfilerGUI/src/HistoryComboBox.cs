using System.Windows.Forms;
using System.ComponentModel;

namespace DotNetProfilerGUI
{
    /// <summary>
    /// Класс, реализующий комбо бокс с сохранением истории введенных данных в
    /// конфигурационнном системном реестре.
    /// </summary>
    sealed class HistoryComboBox : ToolStripControlHost
    {
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Конструктор комбо бокса объединяющий базовый тулсрип контрол и
        /// собственно комбо бокс.
        /// </summary>
        public HistoryComboBox(IContainer container)
            : base(new UnWheelableComboBox())
        {
            // Registering with the container lets the owning form's Dispose dispose this host as
            // well.
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Сохранение содержимого строки комбо бокса в сохранённую историю
        /// значений в конфигурацинном системном реестре.
        /// </summary>
        public void SaveStringToConfig()
        {
            ((UnWheelableComboBox)Control).SaveStringToConfig();
        }
    }
}

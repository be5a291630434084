/*
 * Symbol picker window. Its item list shows a fixed symbol array, and clicking a symbol raises
 * InsertChar with that text for whoever opened the window to insert.
 */
using System.Windows;
using System.Windows.Controls;
using ExamQueCollect.Controls;

namespace ExamQueCollect.View.Views
{
    /// <summary>
    /// 符号选择窗口：点击一个符号即插入到编辑器
    /// </summary>
    public partial class SymbolsView : NormalWindow
    {
        public delegate void InsertCharHandel(object sender, string chars);

        /// <summary>
        /// Raised with this window as sender and the clicked symbol string; nothing is raised when
        /// there are no subscribers.
        /// </summary>
        public event InsertCharHandel InsertChar;

        private static readonly string[] Symbols =
        {
            "±", "×", "÷", "≠", "≈", "≤", "≥", "∞", "√", "∑", "∫", "∠", "⊥", "∥", "△", "○", "□", "°", "′", "″",
            "α", "β", "γ", "δ", "ε", "θ", "λ", "μ", "π", "ρ", "σ", "φ", "ω", "Ω", "①", "②", "③", "④", "⑤", "√",
            "←", "→", "↑", "↓", "※", "§", "№", "℃", "‰", "∵", "∴", "∈", "∪", "∩", "⊂", "⊃", "∅", "¬", "∧", "∨"
        };

        public SymbolsView()
        {
            InitializeComponent();
            SymbolItems.ItemsSource = Symbols;
        }

        private void SymbolButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The symbol is read back from the clicked button's Content; a non-string or empty
            // content raises nothing.
            var chars = ((Button)sender).Content as string;
            if (InsertChar != null && !string.IsNullOrEmpty(chars))
            {
                InsertChar(this, chars);
            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

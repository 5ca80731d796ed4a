using System.Drawing;
using System.Windows.Forms;

namespace TelroVex
{
  /// <summary>
  /// Класс пункта габаритного размера с цветом
  /// </summary>
  public class CComboBoxItemColor
  {
    /// <summary>
    /// Value can hold any object; the combo box shows only the text, drawn in ForeColor.
    /// </summary>
    private object val;
    private string text = "";
    /// <summary>
    /// Black is used unless a colour is passed or set.
    /// </summary>
    private Color foreColor = Color.Black;

    public CComboBoxItemColor() { }

    /// <summary>
    /// Инициализация пункта с указанием свойств
    /// </summary>
    /// <param name="pText">текст</param>
    /// <param name="pValue">значение</param>
    /// <param name="pColor">цвет</param>
    public CComboBoxItemColor(string pText, object pValue, Color pColor)
    {
      text = pText;
      val = pValue;
      foreColor = pColor;
    }

    /// <summary>
    /// Наименование
    /// </summary>
    public string Text
    {
      get { return text; }
      set { text = value; }
    }

    /// <summary> 
    /// Значение
    /// </summary>
    public object Value
    {
      get { return val; }
      set { val = value; }
    }

    /// <summary>
    /// Цвет шрифта
    /// </summary>
    public Color ForeColor
    {
      get { return foreColor; }
      set { foreColor = value; }
    }

    /// <summary>
    /// Возвращает строку наименования в комбобоксе
    /// </summary>
    /// <returns></returns>
    public override string ToString() { return text; }

  }
    
}

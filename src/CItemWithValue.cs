using System.Windows.Forms;

namespace TelroVex
{
  /// <summary>
  /// Класс пункта габаритного размера с значением
  /// </summary>
  public class CItemWithValue
  {
    /// <summary>
    /// The value and id stay null unless they are set; only the text starts empty.
    /// </summary>
    private string val; // значение
    private string _id; // id
    private string text = ""; // текст

    /// <summary>
    /// Инициализация пункта
    /// </summary>
    public CItemWithValue() { }
    /// <summary>
    /// Инициализация пункта с указанием свойств
    /// </summary>
    /// <param name="pText">текст</param>
    /// <param name="pValue">значение</param>
    public CItemWithValue(string pText, string pValue, string pID = "")
    {
      text = pText;
      val = pValue;
      _id = pID;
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
    public string Value
    {
      get { return val; }
      set { val = value; }
    }

    public string ID
    {
      get { return _id; }
      set { _id = value; }
    }

    /// <summary>
    /// Возвращает строку наименования в комбобоксе
    /// </summary>
    /// <returns></returns>
    public override string ToString() { return text; }
  }
}

using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using CommClassLibrary.Models;
using WindowsFormsApp4;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using TelroVex;
using System.Xml.Linq;
using Autodesk.AutoCAD.Colors;
using System.IO;

namespace TelroVex
{
    /// <summary>
    /// Pairs a drawing object id with any value.
    /// </summary>
    public class ValueByObject
    {
        public Autodesk.AutoCAD.DatabaseServices.ObjectId ObjID;
        public object Value;
    }

    //Запись о преобразованной нумерации для вывода в таблицу Excel
    public class RenumberRecord
    {
        public string DwgID; //[3] номер чертежа, при вызове разбора УГО. Там разные номера. Тут одинаковый
        public string UgoHandle;//[0] хэндл УГО, которому присвоили номер
        public string PositName; //[1] Имя Позиции (проц,прп,са,сд,тср,кцу,ранцевый,напольный,пульт регистратора,...)
        public string IsFixed; //[2] если фиксированный - стоит 1, иначе - пусто
        public string OldNumber;//[3] старый номер УГО
        public string NewNumber;//[4] присвоенный номер УГО
    }

    public class FixedNumberRecord
    {
        public string UgoHandle;
        public int Number;
        public string PositName; //Имя Позиции (проц,прп,са,сд,тср,кцу,ранцевый,напольный,пульт регистратора,...)
    }



    public class StructPoints
    {
        public string DwgID;
        public Point3d Position; //координата определенного уго
        public string LineNames; //список имен линий связи, след-х из точки position
    }

    public class StructMainUGO
    {
        public string Handle;
        public string ParentHandle;
        public string Xml_UGO;
        public string PositNumber;
        public string lsName;
        public string MasterLsTypes;
        public Point3d? Position;
        public string DwgID;
        public string Path;
    }

    public class StructBranch
    {
        public string LineType;
        public string MainUgoHandle;
        public List<CabelRecord> Segments = new List<CabelRecord>();
    }

    //программное описание кабеля
    public class StructCabel
    {
        public Autodesk.AutoCAD.DatabaseServices.ObjectId ID;
        public Point3d? StartPoint;
        public Point3d? EndPoint;
        public string Cabel_ID;
        public string Layer;
        public string DEf_LS_NAME;
        public string Visual_name;
        public string Type;
        public string IsCommon;
        public string lsname;
        public string Tag;

        //кабельный журнал
        public string Brand;      //марка
        public string GroupCount; //кол-во пар
        public string CoresCount; //кол-во жил
        public string Cross;      //сечение
        public string FullName;   //Полное имя кабеля
        public string Name;       //Имя кабеля в кабельном журнале

        public string Path;
    }

    //запись выбранной линии для определенного ЗУ(dwgID):
    public class StructSelectedLine
    {
        public string DwgID;
        public Autodesk.AutoCAD.DatabaseServices.ObjectId ID;
        public string SelectedLineName;
        public string SelectedLineType;
        public string SelectedLineLayer;
        public string FirstNumber;   // в случае кабеля - это номер в журнале!
        public string SecondNumber;  // в случае кабеля - это номер в журнале!
        public string CabelDescription;
        public bool IsLink1;
        public string Path;
        public string Cabel_ID;
    }

    public class StructLineName
    {
        public string LineName;
        public string ParentPath;
        public string Path;
        public string UGO_number;
        public string Line_number;
        public string Acronym;
    }

    /// <summary>
    /// Handle is the key for the section and is always set.
    /// </summary>
    internal class SectionRecord
    {
        public string HouseName;
        public int FloorNumber;
        public double FloorHeight;
        public string DwgID;
        public Autodesk.AutoCAD.DatabaseServices.ObjectId ID;
        public string Handle; //точно не будет не заполненным, т.к. это ключ
        public System.Collections.Generic.List<CabelLine> CabelLines;
        /// <summary>
        /// A reference to the cable handling for this section.
        /// </summary>
        public System.Collections.Generic.List<CABEL_BY_LINE> Cabels; //ссылка на управление кабелями в Жмышке
        public System.Windows.Forms.TreeView tree_section;
        public bool IsChanged;
    }

    public class EditLineRecord
    {
        /// <summary>
        /// Defaults matter only until the constructor runs, which always sets all fields.
        /// </summary>
        public string Cabel_ID = "";
        public string Cabel_Type = "";
        public int Cabel_Region = 0;
        public bool IsOK = false;
        public Autodesk.AutoCAD.DatabaseServices.ObjectId Id = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;

        // Конструктор класса
        public EditLineRecord(string eCabel_ID, string eCabel_Type, int eCabel_Region, bool eIsOK, Autodesk.AutoCAD.DatabaseServices.ObjectId eId)
        {
            Cabel_ID = eCabel_ID;
            Cabel_Type = eCabel_Type;
            Cabel_Region = eCabel_Region;
            IsOK = eIsOK;
            Id = eId;
        }

    }

    //информация о ЗКПС - УГО, зона обнаружения которого находится (зона обнаружения) в этом ЗКПС
    internal class ZKPSRecord
    {
        public string Name; //название для слоя, в котором будут находиться все р-ые объекты и UGO ЗКПС
        public string Algorithm; //алгоритм закрашивания
        public string Hatch; //имя индикатора штриховки
        public string Angle; //угол штриховки
        public string Color; //цвет, который будет наследован для штриховки (может быть) и для линий зоны срабатывания
        /// <summary>
        /// Holds handles joined by ';', each followed by ';'; Add_UGO appends, so a handle already
        /// present is added again.
        /// </summary>
        public string UgoHandle; //список xml УГО, которые сейчас участвуют в работе ЗКПС - через ';' без первого символа

        public ZKPSRecord(string ZKPSName, string ZKPSHatch, string ZKPSAngle, string ZKPSColor, string ZKPSAlgorithm="", string ZKPSHandles="")
        {
            Name = ZKPSName;
            Algorithm = ZKPSAlgorithm;
            Angle = ZKPSAngle;
            Hatch = ZKPSHatch;
            Color = ZKPSColor;
            UgoHandle = ZKPSHandles;
        }

        // Добавляет в этот ЗКПС список УГО    
        public void Add_UGO(string new_handles)
        {
            // Empty parts from doubled or trailing ';' are skipped.
            string[] handls = new_handles.Split(';');
            foreach (string str in handls)
            {
                if (str != "") this.UgoHandle += str + ';';
            }
        }

        // Убирает в этот ЗКПС список УГО
        public void Del_UGO(string new_handles)
        {
            string[] handls = new_handles.Split(';');
            foreach (string str in handls)
            {
                // Removal matches whole handles between ';' separators only.
                if (str != "") this.UgoHandle = string.Join(";", Array.FindAll(this.UgoHandle.Split(';'), h => h != str));
            }
            // Leftover double separators are reduced once; three or more in a row still leave a
            // double.
            this.UgoHandle = this.UgoHandle.Replace(";;", ";"); //если где-то слева было пусто (после разделения)
        }

        //Сколько УГО в цепочке ЗКПС?
        public int CountUgo()
        {            
            int i = 0;
            string[] strArr = UgoHandle.Split(';');
            foreach (string handle in strArr)
            {
                if (handle != "")
                {
                    // A handle listed twice is counted twice if it is found.
                    UgoRecord ugo = Globals.UgoList.Find(item => item.Handle == handle);
                    if (ugo != null)
                        i++;
                }
            }
            return i;
        }
    }

    internal class AreaRecord //xml файл с описанием областей
    {
        public string DwgID;
        public string Handle;
        public string AreaName;
        
        public bool IsChanged;
    }

    public class SearchResultRecord
    {
        public string DwgID;
        public string Handle;
        public string Name;
        public string Type; //"Walls" - стены, "Text" - надпись, ...
        public Autodesk.AutoCAD.DatabaseServices.Polyline ent;
    }

    //класс хранения настроек для отрисовки уже имеющихся и будущих надписей
    internal class StructTextSettings
    {
        public string TextName;//имя класса
        public double TextHeight; //размер высоты надписи такстовых буквиц
        public double TableTextHeight; // таблица "кабельный журнал"
        public double FramesTextHeight; // высота "обычных рамок"
        public double BlocksTextHeight; // "рамка этажа" или ее аналоги. рамка рарезки к примеру     
        public double TextAngle;//угол поворота надписи
        public double TextCompression; //Сжатие текста
    }

    internal class StructUGOPosition
    {
        public string Handle;
        public string NAME;
        public int PositNumber; //Номер УГО
        public string Acronym; //Наименование УГО
        public Point3d Position;

        /// <summary>
        /// An entry can be empty when no line leaves the symbol at that place.
        /// </summary>
        public List<string> Lines = new List<string>(); //Список информации о том, какие линии идут из данного УГО (но в них может не быть линии, тогда - пусто)
        public string LineName;//Имя линии
        public int PageNumber;
        public int FloorNumber;
        public double X;
        public double Y;
        public double OffsetY;
        public string SectionHandle;

        //Для нормального отображения колодок в кабельном журнале
        public string Ver_LinkHandle;
        public string Ver_LinkText;
        public string Hor_LinkHandle;
        public bool IsLink;
        public bool IsFirst;
        public bool IsLast;

        public bool IsLeader;
        public BreakOfLine BreakLeft;
        public BreakOfLine BreakRight;
        public BreakOfLine BreakDown;
        public BreakOfLine BreakUp;
        public string DrawHandle;
        public string TopNodeHandle;
    }

    //Структура для описания координат вывода УГО на чертеж
    internal class StructLinePosition
    {
        public string SectionName;
        public string LineName;
        public string Handle;
        public double X1;
        public double Y1;
        public double X2;
        public double Y2;
        public double LeaderX;
        public double LeaderY;
        public string LeaderText;
        public int PageNumber;
        public int FloorNumber;
    }

    public class OutLine
    {
        public CabelRecord Seg;
        /// <summary>
        /// Chooses whether the cable keeps its number by copying or gets a new number when it has
        /// no old name.
        /// </summary>
        public string RenumberMode; //Как именно (копированием или переприсвоением нумерации, если старого именик нет) нумеровать этот кабель
    }

    public class ClassValueList
    {
        public string ValueName; //Название значения (угол Y перехода, угол Y рамки кабеля)
        public string Value; //Значение угла

        //Конструктор - настройка значений при создании
        public ClassValueList(string aName, string aValue)
        {
            ValueName = aName;
            Value = aValue;
        }
    }

    internal class StructLines //Описание линии построения этажной рамки
    {
        public Autodesk.AutoCAD.DatabaseServices.Line OneLine;
        public int PageNumber;
        public string SectionHandle;
        public string NAME;

        //Конструктор классаб или метод его описывающий
        public StructLines(Autodesk.AutoCAD.DatabaseServices.Line OneLine, int PageNumber, string SectionHandle, string NAME = "")
        {
            // Keeps its own copy of the line, flattened to Z = 0, so later changes to the line
            // passed in do not affect it.
            this.OneLine = new Autodesk.AutoCAD.DatabaseServices.Line(new Point3d(OneLine.StartPoint.X, OneLine.StartPoint.Y, 0), new Point3d(OneLine.EndPoint.X, OneLine.EndPoint.Y, 0));
            this.PageNumber = PageNumber;
            this.SectionHandle = SectionHandle;
            this.NAME = NAME;
        }
    }
}

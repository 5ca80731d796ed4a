/*
 * Holds one cable marking entry: a display name, a wire-type acronym, two number strings and a
 * busy flag. ToString shows the name with a busy marker, and CompareTo sorts entries by acronym,
 * then by the first number, then by the second, comparing the numbers as integers rather than as
 * text.
 */
using System;
using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// Класс "Спецификация и маркировка кабелей"
    /// Запись
    /// </summary>
    public class CMarkingRecord : IComparable<CMarkingRecord>, IComparable
    {
        private string PName { get; set; }
        private string PAcronym { get; set; } // acrinim of wire type
        // 2 first numbers of wire name from the list
        private string PFirstNumber { get; set; }
        private string PSecondNumber { get; set; }
        private bool PIsBusy { get; set; }
        public CMarkingRecord(string Name, string Acronym,
                              string FirstNumber, string SecondNumber, bool IsBusy)
        {
            this.PName = Name; this.PAcronym = Acronym;
            this.PFirstNumber = FirstNumber; this.PSecondNumber = SecondNumber;
            this.PIsBusy = IsBusy;
        }
        /// <summary>
        /// Text is the only way to read or change the name stored in PName.
        /// </summary>
        public string Text
        {
            get { return PName; }
            set { PName = value; }
        }
        public string Acronym
        {
            get { return PAcronym; }
            set { PAcronym = value; }
        }
        public string FirstNumber
        {
            get { return PFirstNumber; }
            set { PFirstNumber = value; }
        }
        public string SecondNumber
        {
            get { return PSecondNumber; }
            set { PSecondNumber = value; }
        }
        public bool IsBusy
        {
            get { return PIsBusy; }
            set { PIsBusy = value; }
        }
        /// <summary>
        /// Переопределение ToString()
        /// </summary>
        public override string ToString()
        {
            // A busy entry keeps its plain name and only gets the " (занят)" suffix here when it
            // is displayed.
            if (!this.PIsBusy)
                return this.Text;
            else
                return this.Text + " (занят)";
        }
        /// <summary>
        /// Сортировать записи этого класса
        /// </summary>
        public int CompareTo(CMarkingRecord other)
        {
            int rs = 0;
            // Any entry ranks after null, so nulls come first when a list is sorted.
            if (other == null)
            {
                rs = 1;
                return rs;
            }
            // The acronym comparison is an ordinary string comparison; the numbers are only looked
            // at when the acronyms are equal.
            rs = this.Acronym.CompareTo(other.Acronym);
            if (rs != 0)
                return rs;

            // If either first number is empty, this step is skipped and rs stays 0, so the second
            // number decides. int.Parse throws on non-numeric text. Numeric parsing puts "3"
            // before "10" (3 < 10 gives -1), where a string comparison would put "10" first.
            if ((this.FirstNumber != "") && (other.FirstNumber != ""))
            {
                int this_FirstNumber = int.Parse(this.FirstNumber);
                int other_FirstNumber = int.Parse(other.FirstNumber);
                if (this_FirstNumber > other_FirstNumber)
                    rs = 1;
                else if (this_FirstNumber < other_FirstNumber)
                    rs = -1;
                else
                    rs = 0;
            }
            if (rs != 0)
                return rs;

            // The second number is reached only when the first numbers are equal or one of them is
            // empty. If either second number is empty, the entries compare as equal.
            if ((this.SecondNumber != "") && (other.SecondNumber != ""))
            {
                int this_SecondNumber = int.Parse(this.SecondNumber);
                int other_SecondNumber = int.Parse(other.SecondNumber);
                if (this_SecondNumber > other_SecondNumber)
                    rs = 1;
                else if (this_SecondNumber < other_SecondNumber)
                    rs = -1;
                else
                    rs = 0;
            }
            return rs;
        }
        /// <summary>
        /// A non-CMarkingRecord argument becomes null through "as", so this returns 1 instead of
        /// throwing.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            return this.CompareTo(obj as CMarkingRecord);
        }
    }
}

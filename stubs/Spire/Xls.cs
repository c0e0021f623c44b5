// Stand-in for Spire.XLS (not served here): the workbook members the export service calls, handed
// on to ClosedXML. Like an unlicensed Spire.XLS, it adds an "Evaluation Warning" sheet to every
// workbook it saves, since no licence key is valid to it.
using ClosedXML.Excel;

namespace Spire.License
{
    public static class LicenseProvider
    {
        internal static string LicenseKey { get; private set; }

        public static void SetLicenseKey(string key)
        {
            LicenseKey = key;
        }

        // The stand-in knows no valid key.
        internal static bool IsLicensed => false;
    }
}

namespace Spire.Xls
{
    public enum BordersLineType { EdgeLeft, EdgeRight, EdgeTop, EdgeBottom }
    public enum LineStyleType { Thin }
    public enum HorizontalAlignType { Right }

    /// <summary>
    /// A new Workbook here holds no sheets until LoadFromFile, so Worksheets and SaveToStream throw
    /// a NullReferenceException before it. In Spire.XLS, a new Workbook already contains
    /// worksheets.
    /// </summary>
    public class Workbook : IDisposable
    {
        private XLWorkbook _workbook;

        public CellStyleCollection Styles { get; } = new CellStyleCollection();

        public Worksheet[] Worksheets => _workbook.Worksheets.Select(x => new Worksheet(x)).ToArray();

        public void LoadFromFile(string fileName)
        {
            _workbook = new XLWorkbook(fileName);
        }

        public void SaveToStream(Stream stream)
        {
            if (!Spire.License.LicenseProvider.IsLicensed && !_workbook.Worksheets.Contains("Evaluation Warning"))
            {
                _workbook.AddWorksheet("Evaluation Warning").Cell("A1").Value = "The document was created with an unlicensed Spire.XLS stand-in.";
            }
            _workbook.SaveAs(stream);
        }

        public void Dispose()
        {
            _workbook?.Dispose();
        }
    }

    public class CellStyleCollection
    {
        /// <summary>
        /// The name is ignored and nothing is added to the workbook; the returned style only
        /// records changes until it is assigned to a range. Spire.XLS adds a named style to the
        /// workbook's style collection.
        /// </summary>
        public CellStyle Add(string name)
        {
            return new CellStyle(null);
        }
    }

    public class Worksheet
    {
        public Worksheet(IXLWorksheet sheet)
        {
            Range = new CellRanges(sheet);
        }

        public CellRanges Range { get; }
    }

    public class CellRanges
    {
        private readonly IXLWorksheet _sheet;

        public CellRanges(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        public CellRange this[string address] => new CellRange(_sheet.Range(address));
    }

    public class CellRange
    {
        private readonly IXLRange _range;

        public CellRange(IXLRange range)
        {
            _range = range;
        }

        public string Text
        {
            set => _range.Value = value is null ? Blank.Value : value;
        }

        public double NumberValue
        {
            set => _range.Value = value;
        }

        /// <summary>
        /// Assigning a style copies it onto these cells; a property changed on the style read
        /// from here changes these cells only.
        /// </summary>
        public CellStyle Style
        {
            get => new CellStyle(_range.Style);
            set => value.CopyTo(_range.Style);
        }
    }

    /// <summary>
    /// A named style keeps its changes until it is copied onto cells; the style of a range applies
    /// them to its cells at once.
    /// </summary>
    public class CellStyle
    {
        private readonly IXLStyle _target;
        private readonly List<Action<IXLStyle>> _changes = new List<Action<IXLStyle>>();

        public CellStyle(IXLStyle target)
        {
            _target = target;
            Font = new XlsFont(this);
            Borders = new XlsBorders(this);
        }

        public XlsFont Font { get; }
        public XlsBorders Borders { get; }

        public bool WrapText
        {
            set => Change(x => x.Alignment.WrapText = value);
        }

        public HorizontalAlignType HorizontalAlignment
        {
            set => Change(x => x.Alignment.Horizontal = Enum.Parse<XLAlignmentHorizontalValues>(value.ToString()));
        }

        internal void Change(Action<IXLStyle> change)
        {
            _changes.Add(change);
            if (_target != null)
            {
                change(_target);
            }
        }

        internal void CopyTo(IXLStyle style)
        {
            _changes.ForEach(change => change(style));
        }
    }

    public class XlsFont
    {
        private readonly CellStyle _style;

        internal XlsFont(CellStyle style)
        {
            _style = style;
        }

        public string FontName
        {
            set => _style.Change(x => x.Font.FontName = value);
        }

        public double Size
        {
            set => _style.Change(x => x.Font.FontSize = value);
        }
    }

    public class XlsBorders
    {
        private readonly CellStyle _style;

        internal XlsBorders(CellStyle style)
        {
            _style = style;
        }

        public XlsBorder this[BordersLineType side] => new XlsBorder(_style, side);
    }

    public class XlsBorder
    {
        private readonly CellStyle _style;
        private readonly BordersLineType _side;

        internal XlsBorder(CellStyle style, BordersLineType side)
        {
            _style = style;
            _side = side;
        }

        public LineStyleType LineStyle
        {
            set
            {
                var lineStyle = Enum.Parse<XLBorderStyleValues>(value.ToString());
                _style.Change(x =>
                {
                    switch (_side)
                    {
                        case BordersLineType.EdgeLeft: x.Border.LeftBorder = lineStyle; break;
                        case BordersLineType.EdgeRight: x.Border.RightBorder = lineStyle; break;
                        case BordersLineType.EdgeTop: x.Border.TopBorder = lineStyle; break;
                        default: x.Border.BottomBorder = lineStyle; break;
                    }
                });
            }
        }
    }
}

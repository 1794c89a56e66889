// Stand-in for the chart control (System.Web.UI.DataVisualization.Charting in System.Web.DataVisualization), which
// Mono lacks: the members the program uses (Chart, its Series and ChartAreas, SeriesChartType, the points'
// DataBindXY). No picture is drawn: each series' points are rendered plainly as a table of X and Y values.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Point, FastPoint, Bubble, Line, Spline, StepLine, FastLine, Bar, StackedBar, StackedBar100, Column,
        StackedColumn, StackedColumn100, Area, SplineArea, StackedArea, StackedArea100, Pie, Doughnut, Stock,
        Candlestick, Range, SplineRange, RangeBar, RangeColumn, Radar, Polar, ErrorBar, BoxPlot, Renko,
        ThreeLineBreak, Kagi, PointAndFigure, Funnel, Pyramid
    }

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class Chart : WebControl
    {
        private readonly SeriesCollection series = new SeriesCollection();
        private readonly ChartAreaCollection chartAreas = new ChartAreaCollection();

        public Chart() : base(HtmlTextWriterTag.Div)
        {
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public SeriesCollection Series
        {
            get { return series; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ChartAreaCollection ChartAreas
        {
            get { return chartAreas; }
        }

        /// <summary>
        /// ChartAreas and each series' ChartArea are never read here, so series are not grouped by
        /// area, whereas the real control draws each series inside the chart area it names.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (Series s in series)
            {
                writer.Write("<table class=\"chart-series\" border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                // ChartType shows only as text in the caption, while the real control draws the
                // series in that form.
                writer.Write("<caption>" + HttpUtility.HtmlEncode(s.LegendText != "" ? s.LegendText : s.Name)
                    + " (" + s.ChartType + ")</caption>");
                writer.Write("<tr><th>X</th><th>Y</th></tr>");
                foreach (DataPoint p in s.Points)
                {
                    string x = p.AxisLabel != "" ? p.AxisLabel : p.XValue.ToString(CultureInfo.InvariantCulture);
                    string[] y = new string[p.YValues.Length];
                    for (int i = 0; i < y.Length; i++)
                    {
                        y[i] = p.YValues[i].ToString(CultureInfo.InvariantCulture);
                    }
                    writer.Write("<tr><td>" + HttpUtility.HtmlEncode(x) + "</td><td>" + string.Join(", ", y) + "</td></tr>");
                }
                writer.Write("</table>");
            }
        }
    }

    public abstract class ChartNamedElement
    {
        private string name = "";

        public virtual string Name
        {
            get { return name; }
            set { name = value ?? ""; }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        public T this[string name]
        {
            get
            {
                T item = FindByName(name);
                if (item == null)
                {
                    throw new ArgumentException("A chart element with the name '" + name + "' could not be found in the '" + GetType().Name + "'.");
                }
                return item;
            }
        }

        public T FindByName(string name)
        {
            foreach (T item in this)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        public int IndexOf(string name)
        {
            T item = FindByName(name);
            return item == null ? -1 : IndexOf(item);
        }
    }

    public class SeriesCollection : ChartNamedElementCollection<Series>
    {
        public Series Add(string name)
        {
            Series s = new Series(name);
            Add(s);
            return s;
        }
    }

    public class ChartAreaCollection : ChartNamedElementCollection<ChartArea>
    {
        public ChartArea Add(string name)
        {
            ChartArea a = new ChartArea(name);
            Add(a);
            return a;
        }
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea()
        {
        }

        public ChartArea(string name)
        {
            Name = name;
        }
    }

    public class Series : ChartNamedElement
    {
        private readonly DataPointCollection points = new DataPointCollection();
        private string legendText = "";

        public Series()
        {
            ChartType = SeriesChartType.Column;
            ChartArea = "";
        }

        public Series(string name) : this()
        {
            Name = name;
        }

        public SeriesChartType ChartType { get; set; }

        public string ChartArea { get; set; }

        public string LegendText
        {
            get { return legendText; }
            set { legendText = value ?? ""; }
        }

        public DataPointCollection Points
        {
            get { return points; }
        }
    }

    public class DataPoint
    {
        private string axisLabel = "";

        public DataPoint()
        {
            YValues = new double[] { 0 };
        }

        public DataPoint(double xValue, double yValue)
        {
            XValue = xValue;
            YValues = new double[] { yValue };
        }

        public double XValue { get; set; }

        public double[] YValues { get; set; }

        public string AxisLabel
        {
            get { return axisLabel; }
            set { axisLabel = value ?? ""; }
        }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        public int AddXY(object xValue, params object[] yValue)
        {
            DataPoint p = new DataPoint();
            SetX(p, xValue);
            p.YValues = new double[yValue.Length];
            for (int i = 0; i < yValue.Length; i++)
            {
                p.YValues[i] = Number(yValue[i]);
            }
            Add(p);
            return Count - 1;
        }

        public int AddY(params object[] yValue)
        {
            return AddXY(Count + 1, yValue);
        }

        /// <summary>
        /// Replaces the points by one per item of the sources: X from xField of xValue's items, the Y values from the
        /// comma-separated yFields of yValue's items. Both may be the same source (a data reader is read once).
        /// </summary>
        public void DataBindXY(IEnumerable xValue, string xField, IEnumerable yValue, string yFields)
        {
            Clear();
            string[] fields = (yFields ?? "").Split(',');
            IEnumerator ys = ReferenceEquals(xValue, yValue) ? null : yValue.GetEnumerator();
            foreach (object x in xValue)
            {
                object y = x;
                if (ys != null)
                {
                    if (!ys.MoveNext())
                    {
                        break;
                    }
                    y = ys.Current;
                }
                object[] values = new object[fields.Length];
                for (int i = 0; i < fields.Length; i++)
                {
                    values[i] = Field(y, fields[i].Trim());
                }
                AddXY(Field(x, xField), values);
            }
        }

        public void DataBindY(IEnumerable yValue, string yFields)
        {
            Clear();
            string[] fields = (yFields ?? "").Split(',');
            foreach (object y in yValue)
            {
                object[] values = new object[fields.Length];
                for (int i = 0; i < fields.Length; i++)
                {
                    values[i] = Field(y, fields[i].Trim());
                }
                AddY(values);
            }
        }

        private static object Field(object item, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return item;
            }
            if (item is IDataRecord)
            {
                return ((IDataRecord)item)[name];
            }
            if (item is DataRowView)
            {
                return ((DataRowView)item)[name];
            }
            if (item is DataRow)
            {
                return ((DataRow)item)[name];
            }
            return DataBinder.GetPropertyValue(item, name);
        }

        private void SetX(DataPoint p, object x)
        {
            if (x == null || x == DBNull.Value)
            {
                p.XValue = 0;
            }
            else if (x is DateTime)
            {
                p.XValue = ((DateTime)x).ToOADate();
                p.AxisLabel = ((DateTime)x).ToString("d", CultureInfo.CurrentCulture);
            }
            else if (x is string)
            {
                p.XValue = 0;
                p.AxisLabel = (string)x;
            }
            else
            {
                p.XValue = Number(x);
            }
        }

        private static double Number(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return 0;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}

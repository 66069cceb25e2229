/*
 * Carries one point as a "CUR" message; MessagesPool selects this type by that sign and
 * round-trips it through Serialize and Deserialize.
 */
using System;
using System.Globalization;

namespace NorriLia.App.Protocol
{
    [MessageSign("CUR")]
    public class CursorMove : Message
    {
		#region Message Members
		
		private double x;
		private double y;

		public double X
		{
			get { return x; }
			set { x = value; }
		}
		public double Y
		{
			get { return y; }
			set { y = value; }
		}

		#endregion

		#region Message implementation

		public override void Deserialize(string data)
		{
			string[] numberStrings = data.Split(new char[] { ';' });
			X = double.Parse(numberStrings[0], CultureInfo.InvariantCulture);
			Y = double.Parse(numberStrings[1], CultureInfo.InvariantCulture);
		}

		public override string Serialize()
		{
			// X 1.5 and Y -2 serialize as "1.5;-2"; invariant culture keeps the point as the
			// decimal mark on every locale.
			return string.Format("{0};{1}", X.ToString(CultureInfo.InvariantCulture), Y.ToString(CultureInfo.InvariantCulture));
		}
		#endregion
	}
}

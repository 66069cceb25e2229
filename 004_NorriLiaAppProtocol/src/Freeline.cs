/*
 * Sends one point under the "FLINE" sign in the same "x;y" layout; MessagesPool sets the sender's
 * handle after Deserialize has filled X and Y.
 */
using System;
using System.Globalization;

namespace NorriLia.App.Protocol
{
    [MessageSign("FLINE")]
    public class Freeline : Message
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
			// double.Parse throws FormatException on a non-numeric part, and that exception leaves
			// MessagesPool.ParseMessages uncaught.
			X = double.Parse(numberStrings[0], CultureInfo.InvariantCulture);
			Y = double.Parse(numberStrings[1], CultureInfo.InvariantCulture);
		}

		public override string Serialize()
		{
			return string.Format("{0};{1}", X.ToString(CultureInfo.InvariantCulture), Y.ToString(CultureInfo.InvariantCulture));
		}
		#endregion
	}
}

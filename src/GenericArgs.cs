/*
 * Event payload of numbered fields for each type; the sender and handler agree on which field
 * carries what, as TextPopup puts the entered text in string01.
 */
using System;

namespace privalia
{
	/// <summary> Generic event arguments. add to this class as needed. Keep new properities prefixed with the datatype. </summary>
	public class GenericArgs : EventArgs
	{
		public int int00;
		public int int01;
		public int int02;
		public int int03;
		public int int04;
		public int int05;
		public int int06;
		public float float00;
		public float float01;
		public float float02;
		public float float03;
		public string string00;
		public string string01;
		public string string02;
		public bool bool01;
	}
}

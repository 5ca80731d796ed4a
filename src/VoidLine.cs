/*
 * Pairs a UGO with CabelLine entries; Lines starts empty, never null.
 */
using System.Collections.Generic;

namespace TelroVex
{
	internal class VoidLine
	{
		public UGO UgoNext;
		public List<CabelLine> Lines = new List<CabelLine>();
	}
}

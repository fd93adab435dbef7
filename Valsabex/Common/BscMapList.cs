using System;
using System.Collections.Generic;

namespace Valsabex.Common
{
	public class BscMapList:List<StringPair>
	{
		/// <summary>
		/// Keeps insertion order and allows duplicate source keys.
		/// </summary>
		public void Add(String pKeySrc, String pKeyDst)
		{ base.Add(new StringPair(pKeySrc, pKeyDst)); }
	}
}

/*
 * Holds a goods list and a list of double probabilities.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class RandomGoods
	{
		public List<Goods> goodsList
		{
			get;
			set;
		}

		public List<double> probList
		{
			get;
			set;
		}
	}
}

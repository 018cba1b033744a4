// Implements IEnumerator, keeps track of the list and position within
// that list.  Each time the user does a foreach, a new ScreenTextEnum gets created
// and used.

using System;
using System.Collections;
using System.Collections.Generic;		// List
using System.Linq;
using System.Xml.Serialization;						// Serializer
using System.IO;					// SReader
using NLog;

namespace MidaRo.RedBall
{
	public class ScreenTextEnum : IEnumerator
	{
		public List<ScreenTextItem> _people;

		/// <summary>
		/// Starts before the first item, so MoveNext must be called once before Current is valid.
		/// </summary>
		int position = -1;

		public ScreenTextEnum(List<ScreenTextItem> list)
		{
			_people = list;
		}

		public bool MoveNext()
		{
			position++;
			return (position < _people.Count);
		}

		public void Reset()
		{
			position = -1;
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public ScreenTextItem Current
		{
			get
			{
				try
				{
					return _people[position];
				}
				catch (ArgumentOutOfRangeException)
				{
					// Reading Current before MoveNext or past the end throws
					// InvalidOperationException, as IEnumerator expects.
					throw new InvalidOperationException();
				}
			}
		}
	}

}	// End of namespace MidaRo.RedBall

/*
 * Maps string keys to Pet objects in a public dictionary field.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class ParsedPets
	{
		public Dictionary<string, Pet> pets;
	}
}

/*
 * Holds a reflected member, an IsField flag and a Type for that member.
 */
using System;
using System.Reflection;

namespace UnityJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool IsField;
		public Type Type;
	}
}

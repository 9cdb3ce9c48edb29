/*
 * Enums naming float widths and the value kinds of JSON nodes.
 */
using System;
using UnityEngine;

namespace DalroNix
{
	public enum FloatSize
	{
		Double,
		Single
	}

	public enum JObjectKind
	{
		Object,
		Array,
		String,
		Number,
		Boolean,
		Null
	}
}

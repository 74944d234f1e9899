/*
 * Serializable response holding a single data string.
 */
using System;

[Serializable]
public class StringResponse
{
	public string data;
}

/*
 * Serializable platform-to-CRC pair that stores the CRC as a decimal string and reads an empty
 * string back as 0.
 */
using UnityEngine;
using System;

[Serializable]
public class PlatformCrcPair {

	public uint Crc
	{
		get
		{
			return (!string.IsNullOrEmpty(crcString) ? Convert.ToUInt32(crcString) : 0);
		}
		set
		{
			crcString = value.ToString();
		}

	}

	[SerializeField]
	private string crcString;

	public string platform;
}

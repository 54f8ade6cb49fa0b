/*
 * Serializable unlock item preview element with an empty constructor, built on PreviewElementBase.
 */
using System;
using UnityEngine;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT;

[Serializable]
public class UnlockItemPreviewElement : PreviewElementBase
{
		
	public UnlockItemPreviewElement()
	{
		
	}


}

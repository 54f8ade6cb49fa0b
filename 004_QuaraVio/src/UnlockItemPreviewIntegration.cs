/*
 * Unlock item preview integration; adds nothing to PreviewItemItegrationBase.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.Core;

public class UnlockItemPreviewIntegration : PreviewItemItegrationBase
{

}

/*
 * Invokes a public parameterless method on a chosen script whenever Escape is pressed. The method
 * is picked by name in the Inspector. Awake only warns when the script or name is missing.
 * InvokeMethod does nothing if the script, the name or a matching method is absent.
 */
using System.Reflection;
using UnityEngine;

namespace QuaraVio.Core.Binding
{
	public class BackkeyBinding : MonoBehaviour
	{
		[SerializeField] private MonoBehaviour scriptWithMethodToInvoke;
		[SerializeField] private string methodToInvoke;
		#region Mono delegates
		private void Awake()
		{
			if(scriptWithMethodToInvoke == null)
				Quavarel.LogWarning(string.Format("No script defined for the object {0}",gameObject.name));

			if (string.IsNullOrEmpty(methodToInvoke))
				Quavarel.LogWarning(string.Format("No method defined for the object {0}",gameObject.name));
		}

		private void Update () 
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				InvokeMethod();
			}
		}
		#endregion

		#region Private Methods
		private void InvokeMethod()
		{
			if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			{
				var type = scriptWithMethodToInvoke.GetType();
				if (type != null)
				{
					// GetMethod(string) finds only public members, so a private handler is never
					// found and nothing is invoked.
					var executableMethod = type.GetMethod(methodToInvoke);
					if(executableMethod != null)
					{
						executableMethod.Invoke(scriptWithMethodToInvoke, null);
					}
				}
			}
		}
		#endregion
	}
}

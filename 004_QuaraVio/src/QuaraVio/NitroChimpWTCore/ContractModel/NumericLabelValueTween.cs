using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuaraVio.NitroChimpWTCore.ContractModel
{
    /// <summary>
    /// Counts a number label from one value to another over a short time, showing whole numbers on
    /// the way and the target value at the end.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/UI/Numeric label value tween")]
    public class NumericLabelValueTween : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI textMeshLabel;

        [SerializeField]
        private Text textLabel;

        /// <summary>
        /// Seconds the count takes.
        /// </summary>
        [SerializeField]
        private float duration = 1f;

        /// <summary>
        /// Format of the label, with {0} for the number.
        /// </summary>
        [SerializeField]
        private string format = "{0}";

        private Coroutine tweenRoutine;

        private int targetValue;

        public bool IsTweening { get; private set; }

        /// <summary>
        /// Starts counting from fromValue to toValue, replacing a count in progress. An inactive
        /// label shows the target value at once.
        /// </summary>
        public void TweenToValue(int fromValue, int toValue)
        {
            if (tweenRoutine != null)
            {
                StopCoroutine(tweenRoutine);
                tweenRoutine = null;
            }

            targetValue = toValue;

            if (!gameObject.activeInHierarchy || duration <= 0f || fromValue == toValue)
            {
                IsTweening = false;
                SetLabel(toValue);
                return;
            }

            tweenRoutine = StartCoroutine(Tween(fromValue, toValue));
        }

        private IEnumerator Tween(int fromValue, int toValue)
        {
            IsTweening = true;
            float elapsed = 0f;

            SetLabel(fromValue);

            while (elapsed < duration)
            {
                yield return null;

                elapsed += Time.deltaTime;
                SetLabel(Mathf.RoundToInt(Mathf.Lerp(fromValue, toValue, elapsed / duration)));
            }

            SetLabel(toValue);
            IsTweening = false;
            tweenRoutine = null;
        }

        private void SetLabel(int value)
        {
            string text = string.Format(string.IsNullOrEmpty(format) ? "{0}" : format, value);

            if (textMeshLabel != null)
            {
                textMeshLabel.text = text;
            }

            if (textLabel != null)
            {
                textLabel.text = text;
            }
        }

        private void OnDisable()
        {
            // Hiding the label stops the count, so it shows the target value straight away.
            if (IsTweening)
            {
                IsTweening = false;
                tweenRoutine = null;
                SetLabel(targetValue);
            }
        }

        private void Reset()
        {
            textMeshLabel = GetComponent<TextMeshProUGUI>();
            textLabel = GetComponent<Text>();
        }
    }
}

using System;
using System.Reflection;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWT.UI;
using UnityEngine;

namespace QuaraVio.Core.Binding
{
    /// <summary>
    /// Base of the view-model bindings. It reads the value at a dotted property path (for example
    /// "ViewModel.SelectedItem.Name") from its data context, passes it through the value converter
    /// and hands the result to the subclass, which puts it on its target (label, texture, button...).
    /// The data context is the Data of the nearest list item at or above the binding (ListItemUI or
    /// an EZ GUI list object), else the component set as data context source, else the nearest
    /// view (BaseView) above it. An empty path binds the data context itself.
    /// </summary>
    public abstract class ViewModelPropertyBaseBinding : MonoBehaviour
    {
        #region Fields

        private const char PATH_SEPARATOR = '.';

        [SerializeField]
        private string propertyPath;

        [SerializeField]
        private Component dataContextSource;

        /// <summary>
        /// Seconds between the binding's own refreshes; 0 binds only when asked to.
        /// </summary>
        [SerializeField]
        private float updateRate;

        [SerializeField]
        private bool waitFirstBindingUpdateRate;

        [SerializeField]
        private bool bindGameObjectInactive;

        [SerializeField]
        private bool excludeBindSettingsChange;

        private string[] pathSegments;
        private string parsedPath;
        private Type[] segmentTypes;
        private MemberInfo[] segmentMembers;

        private bool hasBound;
        private float nextUpdateTime;

        private Renderer visibilityRenderer;
        private bool visibilityRendererSearched;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Path of the bound property, relative to the data context.
        /// </summary>
        public string PropertyPath
        {
            get { return propertyPath; }
        }

        /// <summary>
        /// Seconds between refreshes made by the binding itself; 0 or less turns them off.
        /// </summary>
        public float UpdateRate
        {
            get { return updateRate; }
            set { updateRate = value; }
        }

        /// <summary>
        /// When set, the binding's own refreshes start only after it has been bound once.
        /// </summary>
        public bool WaitFirstBindingUpdateRate
        {
            get { return waitFirstBindingUpdateRate; }
            set { waitFirstBindingUpdateRate = value; }
        }

        /// <summary>
        /// When set, the binding also binds while its game object is inactive.
        /// </summary>
        public virtual bool BindGameObjectInactive
        {
            get { return bindGameObjectInactive; }
            set { bindGameObjectInactive = value; }
        }

        /// <summary>
        /// Keeps the binding out of the bind settings a view applies to all its bindings.
        /// </summary>
        public bool ExcludeBindSettingsChange
        {
            get { return excludeBindSettingsChange; }
            set { excludeBindSettingsChange = value; }
        }

        /// <summary>
        /// The object the property path is read from.
        /// </summary>
        protected object DataContext
        {
            get
            {
                for (Transform current = transform; current != null; current = current.parent)
                {
                    ListItemUI listItem = current.GetComponent<ListItemUI>();

                    if (listItem != null && listItem.Data != null)
                    {
                        return listItem.Data;
                    }

                    IUIListObject listObject = current.GetComponent<IUIListObject>();

                    if (listObject != null && listObject.Data != null)
                    {
                        return listObject.Data;
                    }
                }

                if (dataContextSource != null)
                {
                    return dataContextSource;
                }

                for (Transform current = transform; current != null; current = current.parent)
                {
                    BaseView view = current.GetComponent<BaseView>();

                    if (view != null)
                    {
                        return view;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Converter applied to the value read before it is assigned; null passes it unchanged.
        /// </summary>
        protected virtual IValueConverter ValueConverter
        {
            get { return null; }
        }

        /// <summary>
        /// Whether the target can take a value.
        /// </summary>
        protected virtual bool IsUpdateable
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the binding's own refreshes run now: while a renderer on the object is seen,
        /// or always when the object has no renderer.
        /// </summary>
        protected virtual bool IsVisibleUpdate
        {
            get
            {
                if (!visibilityRendererSearched)
                {
                    visibilityRenderer = GetComponent<Renderer>();
                    visibilityRendererSearched = true;
                }

                return visibilityRenderer == null || visibilityRenderer.isVisible;
            }
        }

        #endregion Properties

        #region Methods

        public virtual void Bind()
        {
            Bind(false);
        }

        /// <summary>
        /// Reads the value from the data context and assigns it; with forcePathParse the path is
        /// parsed again first.
        /// </summary>
        public void Bind(bool forcePathParse)
        {
            // The path is parsed again when it was changed since the last parse.
            if (forcePathParse || pathSegments == null || !string.Equals(parsedPath, propertyPath))
            {
                ParsePropertyPath();
            }

            // An inactive object is left as it is unless it is meant to bind while hidden.
            if (!BindGameObjectInactive && !gameObject.activeInHierarchy)
            {
                return;
            }

            object context = DataContext;

            // Nothing to read from yet: the target keeps what it shows.
            if (context == null)
            {
                return;
            }

            object value;

            if (!TryReadPath(context, out value))
            {
                return;
            }

            hasBound = true;

            IValueConverter converter = ValueConverter;

            if (converter != null)
            {
                value = converter.ConvertTo(value);
            }

            AssignValue(value);
        }

        protected virtual void ForceBind()
        {
            Bind(true);
        }

        protected virtual void ParsePropertyPath()
        {
            parsedPath = propertyPath;

            if (string.IsNullOrEmpty(propertyPath))
            {
                pathSegments = new string[0];
            }
            else
            {
                pathSegments = propertyPath.Split(PATH_SEPARATOR);

                for (int i = 0; i < pathSegments.Length; i++)
                {
                    pathSegments[i] = pathSegments[i].Trim();
                }
            }

            segmentTypes = new Type[pathSegments.Length];
            segmentMembers = new MemberInfo[pathSegments.Length];
        }

        /// <summary>
        /// Puts the converted value on the target; the base writes its text through SetValue.
        /// </summary>
        protected virtual void AssignValue(object result)
        {
            if (IsUpdateable)
            {
                SetValue(result != null ? result.ToString() : string.Empty);
            }
        }

        protected virtual void SetValue(string value)
        {
        }

        protected virtual void Awake()
        {
            ParsePropertyPath();
        }

        protected virtual void OnEnable()
        {
            Bind();
        }

        protected virtual void Start()
        {
            // Binds here when the data context was not ready while the object was enabled.
            if (!hasBound)
            {
                Bind();
            }
        }

        private void LateUpdate()
        {
            if (updateRate <= 0f || (waitFirstBindingUpdateRate && !hasBound) || Time.time < nextUpdateTime)
            {
                return;
            }

            nextUpdateTime = Time.time + updateRate;

            if (IsUpdateable && IsVisibleUpdate)
            {
                Bind();
            }
        }

        /// <summary>
        /// Run by the editor when the component is added or reset.
        /// </summary>
        protected virtual void Reset()
        {
        }

        protected virtual void OnDestroy()
        {
            dataContextSource = null;
            segmentTypes = null;
            segmentMembers = null;
            visibilityRenderer = null;
        }

        /// <summary>
        /// Walks the path from the context. A null on the way gives null; a name that the object
        /// on the way does not have gives false, and nothing is assigned.
        /// </summary>
        private bool TryReadPath(object context, out object value)
        {
            value = context;

            for (int i = 0; i < pathSegments.Length; i++)
            {
                if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
                {
                    value = null;
                    return true;
                }

                Type type = value.GetType();

                if (segmentTypes[i] != type)
                {
                    segmentTypes[i] = type;
                    segmentMembers[i] = FindMember(type, pathSegments[i]);
                }

                MemberInfo member = segmentMembers[i];

                if (member == null)
                {
                    Quavarel.LogWarning(string.Format("No property '{0}' of path '{1}' in {2} for the binding in object {3}.", pathSegments[i], propertyPath, type.Name, gameObject.name));
                    value = null;
                    return false;
                }

                PropertyInfo property = member as PropertyInfo;

                value = property != null ? property.GetValue(value, null) : ((FieldInfo)member).GetValue(value);
            }

            return true;
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            PropertyInfo property = null;

            try
            {
                property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            }
            catch (AmbiguousMatchException)
            {
                // A property redeclared with "new" in a subclass: the most derived one is meant.
                for (Type t = type; t != null && property == null; t = t.BaseType)
                {
                    property = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                }
            }

            if (property != null && property.CanRead && property.GetIndexParameters().Length == 0)
            {
                return property;
            }

            return type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
        }

        #endregion Methods
    }
}

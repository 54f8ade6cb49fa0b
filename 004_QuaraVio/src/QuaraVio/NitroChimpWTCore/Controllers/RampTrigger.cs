using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// Mantiene activo el objeto de la rampa solo si la pista actual tiene rampas
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Logic/Ramp trigger")]
    public class RampTrigger : BaseBehaviour
    {
        #region Private Members

        /// <summary>
        /// manager de la cache para los niveles
        /// </summary>
        private ILevelLoaderCache levelCache;

        #endregion

        #region Properties

        /// <summary>
        /// referencia del manejado de las definiciones en el cache
        /// </summary>
        protected ILevelLoaderCache LevelCache
        {
            get
            {
                if (levelCache == null)
                {
                    if (Quavarel.CanResolve<ILevelLoaderCache>())
                    {
                        levelCache = Quavarel.Resolve<ILevelLoaderCache>();
                    }
                }

                return levelCache;
            }
        }

        #endregion

        #region Unity Event Functions
        /// <summary>
        /// Start is called before the first frame update.
        /// </summary>
        protected override void Start()
        {

            // Call base method
            base.Start();

            // Verificar si la pista actual tiene rampas para continuar con el setup
            bool setupReady = CheckTrackConfiguration();

            // Disabling the whole object hides the ramp on tracks without ramps, and also when no
            // level cache can be resolved.
            MyGameObject.SetActive(setupReady);
        }

        /// <summary>
        /// Metodo que se llama al destruirse el objeto
        /// </summary>
        protected override void OnDestroy()
        {
            // Only the cached reference is dropped; the resolved cache itself is not disposed
            // here.
            if (!IsDisposed)
            {
                // Liberar el manejador de la cache
                levelCache = null;
            }

            // Llamar al metodo base
            base.OnDestroy();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Validar si la pista actual tiene rampas para continuar con el setup
        /// </summary>
        /// <returns></returns>
        private bool CheckTrackConfiguration()
        {
            // Each link is checked for null, so a missing cache or track counts as having no
            // ramps.
            return LevelCache != null
                    && LevelCache.CurrentTrack != null
                    && LevelCache.CurrentTrack.HasRamps;
        }

        #endregion

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it puts the object
        /// on layer 15.
        /// </summary>
        private void Reset()
        {
            gameObject.layer = 15;
        }
    }
}

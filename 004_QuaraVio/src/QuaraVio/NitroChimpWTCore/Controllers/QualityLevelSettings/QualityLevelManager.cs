namespace QuaraVio.NitroChimpWTCore.Controllers.QualityLevelSettings
{
    /// <summary>
    /// Get and set set quality level settings
    /// </summary>
    public class QualityLevelManager
    {
        private static QualityLevelManager instance = new QualityLevelManager();

        public QualityElements QualityLevelSettings { get; set; }

        public static QualityLevelManager Instance
        {
            get { return instance; }
        }
    }
}

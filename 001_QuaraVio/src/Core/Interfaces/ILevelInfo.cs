namespace QuaraVio.Core.Interfaces
{
    /// <summary>
    /// One object carries both the scene name and the point index, and LoadLevelFromMap picks
    /// between them.
    /// </summary>
    public interface ILevelInfo
    {
        //Determine nivel atual
        string MapSceneName { get; set; }

        //Determine se o nivle já foi feito ou não
        bool LevelComplete { get; set; }

        //Determine o ponto atual da cena do mapa
        int CurrentPointIndex { get; set; }

        //Determine se a cena do mapa deve carrega a cena pelo nome do nivel ou pelo índice do ponto
        bool LoadLevelFromMap { get; set; }
    }
}

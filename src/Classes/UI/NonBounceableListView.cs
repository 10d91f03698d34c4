using Microsoft.Maui.Controls;


namespace DralaNor.Classes.UI
{
    /// <summary>
    /// Component basat en un ListView sense efecte "bounce".
    /// </summary>
    public class NonBounceableListView : ListView
    {
        /// <summary>
        /// Inicializa una nova instància de la classe <see cref="NonBounceableListView"/>.
        /// </summary>
        public NonBounceableListView()
        { }
    }
}

using System.Linq;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// DEPRECATED: Now obsolete versions of the parameters that could be set in the hearing/sight/observations components.
    /// Public parameters are now public variables with their default values inside the component linked to the character.
    /// 
    /// These observable infos are now unused and have been removed from the components, but the classes remain here for legacy purposes
    /// and will probably be removed in the near future
    /// </summary>
    public class ObservableInfos
    {
        

        #region Constructors

        /// <summary>
        /// Constructor classique
        /// </summary>
        public ObservableInfos()
        {
            
        }

        /// <summary>
        /// Constructor par copie
        /// </summary>
        /// <param name="other">Infos dont on se sert pour remplir les membres</param>
        public ObservableInfos(ObservableInfos other)
        {
            
        }
    	#endregion // Constructors
	}
}

/*
 * Gives each minigame a typed singleton and its own serialized data object, and MStart loads that
 * data from its chart before the base start runs.
 */
namespace MiniGames {
    public class MiniGameBase<T, U> : MiniGameBase where T : MiniGameBase<T, U> where U : MiniGameData, new()
    {
        [UnityEngine.SerializeField]
        private U _miniGameData = new U();

        public static T instance
        {
            get { 
                // Null when baseInstance is null or is not a T.
                return baseInstance as T; 
            }
        }

        public static U data
        {
            get
            {
                if(instance != null)
                    return instance._miniGameData; 
                    
                return null;
            }
        }

        public override void MStart()
        {
            data.LoadDataFromChart();

            // Base
            base.MStart();
        }
    }
}

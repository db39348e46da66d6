/*
 * Serializable record of circle timing and status fields, all stored as plain integers.
 */
namespace Assets.Scripts.Types
{
    [System.Serializable]
    public struct CircleInfo
    {
        public int GameTime;
        public int CircleStatus;
        public int CircleIndex;
        public int Counter;
        public int MaxTime;

        /// <summary>
        /// CircleStatus is a plain int; EStatus names the values 0 and 1.
        /// </summary>
        public enum EStatus
        {
            Open,
            Close
        }
    }
}

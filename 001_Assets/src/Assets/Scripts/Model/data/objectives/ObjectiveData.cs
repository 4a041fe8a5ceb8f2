/*
 * Serializable base for level objectives: a type fixed at construction and an achieved flag that
 * starts false and changes only through setAchieved.
 */
using System;

namespace com.pellano.slingo.data.objectives
{
    [Serializable]
    public class ObjectiveData: ICloneable
    {        
        protected bool achieved = false;

        public ObjectiveData(ObjectiveType type)
        {
            Type = type;
        }

        public ObjectiveType Type { get; private set; }

        public bool isAchieved()
        {
            return achieved;
        }

        public void setAchieved(bool achieved)
        {
            this.achieved = achieved;
        }

        public object Clone()
        {
            return DeepClone();
        }

        public ObjectiveData DeepClone()
        {
            // The copy keeps the runtime subtype and its achieved flag, but subtype references
            // such as PatternData are shared.
            return (ObjectiveData)this.MemberwiseClone();            
        }
    }
}

/*
 * Tracks spin-based timers for one pest: a flip is allowed every SpinDelayForFlip spins and a move
 * every SpinDelayForMove spins. Callers record each action's spin number through Flipped and
 * Moved.
 */
using System;

namespace com.pellano.slingo.engine.game
{
    [Serializable]
    public class DevilkinPest : ICloneable
    {
        protected string id;

        public DevilkinPest(string id, int flipFrequency)
        {
            this.id = id;
            LastFlipSpinNumber = 0;
            LastMoveSpinNumber = 1;
            SpinDelayForFlip = flipFrequency;
            SpinDelayForMove = 3;
        }

        public int LastFlipSpinNumber { get; protected set; }
        public int LastMoveSpinNumber { get; protected set; }
        public int SpinDelayForFlip { get; protected set; }
        public int SpinDelayForMove { get; protected set; }

        public string GetId()
        {
            return id;
        }

        /// <summary>
        /// A LastFlipSpinNumber of 0 counts as never flipped, so the first check passes. With a
        /// frequency of 4 and a flip at spin 5, the pest is ready again at spin 9.
        /// </summary>
        public bool IsReadyToFlip(int currentSpinNumber)
        {
            return ((LastFlipSpinNumber == 0) || (LastFlipSpinNumber + SpinDelayForFlip <= currentSpinNumber));
        }

        public void Flipped(int currentSpinNumber)
        {
            LastFlipSpinNumber = currentSpinNumber;
        }

        /// <summary>
        /// Starting from 1 with a delay of 3, the first move is allowed at spin 4.
        /// </summary>
        public bool IsReadyToMove(int currentSpinNumber)
        {
            return (LastMoveSpinNumber + SpinDelayForMove <= currentSpinNumber);
        }

        public void Moved(int currentSpinNumber)
        {
            LastMoveSpinNumber = currentSpinNumber;
        }

        public object Clone()
        {
            return DeepClone();
        }
        public DevilkinPest DeepClone()
        {
            // MemberwiseClone is enough here, since the fields are a string and ints.
            DevilkinPest ret = (DevilkinPest)MemberwiseClone();
            return ret;
        }
    }
}

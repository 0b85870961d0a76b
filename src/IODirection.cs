using System;
using System.Linq;

namespace lanteto.IO.Digital
{
    /// <summary>
    /// Enumerates legal I/O directions for an I/O point.
    /// </summary>
    public enum IODirection
    {
        /// <summary>
        /// Indicates the point is an input.
        /// </summary>
        Input = 0,
        /// <summary>
        /// Indicates the point is an output, and will reflect the state
        /// of the port pin.
        /// </summary>
        OutputReadable = 1,
        /// <summary>
        /// Indicates the point is an output, which will NOT reflect the
        /// state of the port pin.  Reading an output point of a port with
        /// this direction will return a random value.
        /// </summary>
        OutputFloating = 2,
        /// <summary>
        /// Indicates the point will retain its current direction, regardless
        /// of how that direction is read.
        /// </summary>
        Retain = 3
    }


    /// <summary>
    /// Enumerates the sides from which a fixed-direction digital port can
    /// read pin state.
    /// </summary>
    public enum IOSide
    {
        /// <summary>
        /// Indicates access will be from the side the port uses to control
        /// presence or absence of (depending upon chip configuration) either
        /// ground reference or power to drive the pin to the desired state
        /// (0/1-reset/set)
        /// </summary>
        Inside = 0,

        /// <summary>
        /// Indicates access will be from the side fo the port that connects
        /// to a device to transmit electronic data.
        /// </summary>
        Outside = 1
    }


    /// <summary>
    /// Encapsulates a single oriented bit of an I/O port.
    /// </summary>
    public class OrientedBool
    {
        public IODirection Direction;
        public bool State;
    }


    /// <summary>
    /// Oriented Input/Output point.
    /// </summary>
    public class OrientedIoBit
    {

        #region fields
        /// <summary>
        /// Random number generator for unstable outputs
        /// </summary>

        private System.Random casuale = new System.Random();

        /// <summary>
        /// Direction used to signify unspecified DIRn register.
        /// </summary>
        private IODirection m_Direction = IODirection.Input;

        /// <summary>
        /// The direction and state live here, and the m_Direction field is never read.
        /// </summary>
        private OrientedBool bit;


        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance, of class OrientedIOBit, as non-far
        /// input point.
        /// </summary>
        public OrientedIoBit()
        {
            bit = new OrientedBool();
            bit.Direction = IODirection.Input;
            bit.State = false;
        }

        /// <summary>
        /// Initializes a new instance, of class OrientedIOBit, with the
        /// given direction and initial state.
        /// </summary>
        public OrientedIoBit(IODirection Direction, bool InitialState)
        {
            bit = new OrientedBool();
            bit.Direction = Direction;
            bit.State = InitialState;
        }
        #endregion

        #region access methods

        /// <summary>
        /// Get/set bits direction (input, output readable, output floating).
        /// </summary>
        public IODirection Direction
        {
            set { bit.Direction = value; }
            get { return bit.Direction; }
        }


        /// <summary>
        /// Reads this bits current value, for a given
        /// side of the port.  The value read will differ depending upon
        /// the current direction of this bit as well as the side from
        /// which a query is made.
        /// </summary>
        /// <param name="Side"></param>
        /// <returns></returns>
        public bool ReadState(IOSide Side)
        {
            //if output floating and inside, return random value
            if (bit.Direction == IODirection.OutputFloating && Side == IOSide.Inside)
                return casuale.Next(2) == 0;
            //otherwise return bit's value
            else
                return bit.State;
        }
        /// <summary>
        /// Outputs change only from the inside and inputs only from the outside, while Retain
        /// ignores the request; the three methods below follow the same rule.
        /// </summary>
        public void ToggleState(IOSide Side)
        {
            switch (bit.Direction)
            {
                case IODirection.OutputReadable:
                case IODirection.OutputFloating:
                    if (Side == IOSide.Inside)
                        bit.State = !bit.State;
                    break;
                case IODirection.Input:
                    if (Side == IOSide.Outside)
                        bit.State = !bit.State;
                    break;
                case IODirection.Retain:
                    break;
            }
        }

        public void ResetState(IOSide Side)
        {
            switch (bit.Direction)
            {
                case IODirection.OutputReadable:
                case IODirection.OutputFloating:
                    if (Side == IOSide.Inside)
                        bit.State = false;
                    break;
                case IODirection.Input:
                    if (Side == IOSide.Outside)
                        bit.State = false;
                    break;
                case IODirection.Retain:
                    break;
            }
        }

        public void SetState(IOSide Side)
        {
            switch (bit.Direction)
            {
                case IODirection.OutputReadable:
                case IODirection.OutputFloating:
                    if (Side == IOSide.Inside)
                        bit.State = true;
                    break;
                case IODirection.Input:
                    if (Side == IOSide.Outside)
                        bit.State = true;
                    break;
                case IODirection.Retain:
                    break;
            }
        }

        public void CopyState(IOSide Side, bool value)
        {
            switch (bit.Direction)
            {
                case IODirection.OutputReadable:
                case IODirection.OutputFloating:
                    if (Side == IOSide.Inside)
                        bit.State = value;
                    break;
                case IODirection.Input:
                    if (Side == IOSide.Outside)
                        bit.State = value;
                    break;
                case IODirection.Retain:
                    break;
            }
        }
        #endregion
    }
}

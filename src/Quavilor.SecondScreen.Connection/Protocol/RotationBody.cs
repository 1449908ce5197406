/*
 * Formats a RotationDegree as "Rotation:" followed by its angle in degrees.
 */
namespace Quavilor.SecondScreen.Connection.Protocol
{
    public sealed class RotationBody : IRtspBody
    {
        public const string RotationKey = "Rotation";

        public RotationDegree Degree { get; private set; }

        public RotationBody(RotationDegree degree)
        {
            Degree = degree;
        }

        public override string ToString()
        {
            int nDegree = 0;
            // Maps each named quarter turn to its angle; Degree270, for example, becomes 270 and
            // the line "Rotation:270". Any value not named in a case falls to the default and is
            // sent as 0.
            switch (Degree)
            {
                case RotationDegree.Degree90:
                    nDegree = 90;
                    break;
                case RotationDegree.Degree180:
                    nDegree = 180;
                    break;
                case RotationDegree.Degree270:
                    nDegree = 270;
                    break;
                default:
                    nDegree = 0;
                    break;
            }

            return RtspFormat.GetBody(RotationKey, nDegree.ToString());
        }
    }
}

namespace RopeToolkit
{
    /// <summary>
    /// Smoothing mode for the rope; None applies no smoothing.
    /// </summary>
    public enum RopeInterpolation 
    { 
        None, 
        Interpolate, 
        Extrapolate 
    }

    /// <summary>
    /// How a bead attaches to another object; only the last mode acts both ways.
    /// </summary>
    public enum RopeConnectionType
    {
        PinRopeToTransform, // Freezes the bead position to another transform
        PinTransformToRope, // Freezes another transform to the position of the bead
        PullRigidbodyToRope, // Adds a velocity to the other object to make it pull the rope towards it
        TwoWayCouplingBetweenRigidbodyAndRope // Applies bidirectional velocity forces between the rope and the attached rigidbody
    }
}

/*
 * Computes where a moving object should be on each frame of a one-dimensional flight. The
 * constructor fixes the flight's duration from the jump distance and turns it into a frame count
 * using the average frame rate so far. PositionForFrame is called once per frame; it advances a
 * counter, picks a motion profile by jump distance, and returns the distance covered. Each call
 * also rewrites the public acceleration, phase ratio, heightTime and currentPosition fields. For
 * jumps over 6000, the rise ratio reads startRampDistance, which the constructor leaves at zero.
 */
using UnityEngine;

[System.Serializable]
public class Flight
{
    public float fps;
    public int startFrame;
    public int currentFrame;
    public int flightFrameCount;

    public float startVelocity;
    public float jumpDistance;

    /// <summary>
    /// Flight distance in meters
    /// </summary>
    public float flightTotalDistance;
    public float flightTotalDuration;
    public float currentTime;

    /// <summary>
    /// Distance from start to finish of the "top" level
    /// </summary>
    public float startRampDistance;

    /// <summary>
    /// Acceleration in m/s.s
    /// </summary>
    public float acceleration = 0f;

    public float currentPosition;

    public float jumpComplexRiseRatio;
    public float jumpComplexMiddleRatio;
    public float jumpComplexFallRatio;
    public bool levelComplete;
    public float heightTime;

    public Flight(float _startVelocity, float _jumpDistance, float _flightTotalDistance, bool _levelComplete)
    {
        startVelocity = _startVelocity;
        jumpDistance = _jumpDistance;
        flightTotalDistance = _flightTotalDistance;
        levelComplete = _levelComplete;

        flightTotalDuration = CalculateFlightDuration();
        // Average rate since startup: frame 600 at 10 s gives 60, and a 5 s flight then gets 300
        // frames.
        fps = Time.frameCount / Time.time;
        startFrame = Time.frameCount;
        flightFrameCount = (int)Mathf.Round(flightTotalDuration * fps);
    }

    //Возвращает позицию на которой должен находиться шар к текущему кадру
    public float PositionForFrame()
    {
        // The counter is incremented before use, so the first call yields progress
        // 1/flightFrameCount. Nothing clamps progress, so it passes 1 on later calls.
        currentFrame++;
        float flightProgress = (float)currentFrame / flightFrameCount;
        currentTime = flightProgress * flightTotalDuration;
        float currentPosition = 0;
        if (jumpDistance <= 1000f)
        {
            currentPosition = flightProgress * flightTotalDistance;
            heightTime = flightProgress;
        }
        else if (jumpDistance <= 6000f)
        {
            // Accelerates uniformly over the first half and decelerates symmetrically over the
            // second, restarting time at the midpoint. With total 4500 in 8 s and startVelocity
            // 500, a = 2(2250 − 2000)/16 = 31.25, so the object reaches 2250 at 4 s moving at 625.
            float time = flightProgress <= 0.5f ? currentTime : currentTime - flightTotalDuration / 2f;

            float halfFlightTime = flightTotalDuration / 2f;
            float halfFlightDistance = flightTotalDistance / 2f;
            acceleration = 2f * (halfFlightDistance - startVelocity * halfFlightTime) / (halfFlightTime * halfFlightTime);
            if (flightProgress > 0.5f)
            {
                acceleration *= -1f;
            }

            float startSpeed = flightProgress <= 0.5f ? startVelocity : startVelocity + Mathf.Abs(acceleration * halfFlightTime);
            float startDistance = flightProgress <= 0.5f ? 0f : halfFlightDistance;
            currentPosition = startDistance + startSpeed * time + acceleration * time * time / 2f;
            heightTime = flightProgress;
        }
        else
        {
            // Three phases: a 4 s rise ending at 3000, a middle phase across flightTotalDistance −
            // 6000, and a 4 s fall over the last 3000. downRampTime is when the fall begins.
            float upRampTime = 4f;

            float downRampTime = flightTotalDuration - upRampTime;

            if (currentTime <= upRampTime)
            {
                // This value makes the rise cover exactly 3000 in 4 s. For example, startVelocity
                // 500 gives a = 125 and a speed of 1000 at the end of the rise.
                acceleration = (3000f - startVelocity * 4f) * 2f / 16f;
                currentPosition = startVelocity * currentTime + acceleration * currentTime * currentTime / 2f;
                // The ratio stays 0 until the position passes startRampDistance, then grows
                // linearly to 1 at 3000, so heightTime climbs to 0.5.
                jumpComplexRiseRatio = currentPosition >= startRampDistance ? (currentPosition - startRampDistance) / (3000f - startRampDistance) : 0f;
                heightTime = jumpComplexRiseRatio / 2f;
            }
            else if (currentTime <= downRampTime)
            {
                float middlePhaseCurrentTime = currentTime - upRampTime;
                float middlePhaseTime = flightTotalDuration - 2f * upRampTime;
                float middlePhaseFlightProgress = middlePhaseCurrentTime / middlePhaseTime;
                float middlePhaseCurrentTimeTransform = middlePhaseFlightProgress <= 0.5f ? middlePhaseCurrentTime : middlePhaseCurrentTime - middlePhaseTime / 2f;

                float middlePhaseDistance = flightTotalDistance - 6000f;
                float middlePhaseHalfDistance = middlePhaseDistance / 2f;
                float middlePhaseHalfTime = middlePhaseTime / 2f;
                // The middle phase assumes an entry speed of 1000, which matches the rise's end
                // speed only when startVelocity is 500.
                acceleration = 2f * (middlePhaseHalfDistance - 1000f * middlePhaseHalfTime) / (middlePhaseHalfTime * middlePhaseHalfTime);
                if (middlePhaseFlightProgress > 0.5f)
                {
                    acceleration *= -1f;
                }

                // Overall progress and middle-phase progress cross 0.5 together because the rise
                // and the fall each last 4 s.
                float middlePhaseStartSpeed = flightProgress <= 0.5f ? 1000f : 1000f + Mathf.Abs(acceleration * middlePhaseTime / 2f);
                float middlePhaseStartDistance = flightProgress <= 0.5f ? 3000f : flightTotalDistance / 2f;
                currentPosition = middlePhaseStartDistance + middlePhaseStartSpeed * middlePhaseCurrentTimeTransform + acceleration * middlePhaseCurrentTimeTransform * middlePhaseCurrentTimeTransform / 2f;
                jumpComplexRiseRatio = 1f;
                jumpComplexMiddleRatio = middlePhaseCurrentTime / middlePhaseTime;
                heightTime = 0.5f;
            }
            else
            {
                // The fall mirrors the rise: starting at flightTotalDistance − 3000, it covers
                // 1000·4 − 125·16/2 = 3000 in 4 s.
                acceleration = -(3000f - startVelocity * 4f) * 2f / 16f;
                float downRampCurrentTime = currentTime - downRampTime;

                float speedAtMiddle = startVelocity + Mathf.Abs(acceleration * upRampTime);
                currentPosition = flightTotalDistance - 3000f + speedAtMiddle * downRampCurrentTime + acceleration * downRampCurrentTime * downRampCurrentTime / 2f;
                jumpComplexMiddleRatio = 1f;
                // Clamped because currentTime keeps growing on frames past the end.
                jumpComplexFallRatio = downRampCurrentTime / 4f;
                if (jumpComplexFallRatio > 1f)
                {
                    jumpComplexFallRatio = 1f;
                }
                // With levelComplete, height follows distance; otherwise it follows fall time.
                // Both reach 1 at the end.
                heightTime = levelComplete? 0.5f + (currentPosition - (flightTotalDistance - 3000f)) / 6000f : jumpComplexFallRatio / 2f + 0.5f;
            }
        }
        this.currentPosition = currentPosition;
        return currentPosition;
    }


    /// <summary>
    /// Up to 4000, the duration is distance over start speed. Up to 5000, the jump distance rounded
    /// down to whole thousands (the −1 keeps 5000 at 4000) is divided by VelocityForJumpDistance:
    /// 4500 gives 4000 / 500 = 8.
    /// </summary>
    private float CalculateFlightDuration()
    {
        float duration = 0;
        if (jumpDistance <= 4000f)
        {
            duration = flightTotalDistance / startVelocity;
        }
        else if (jumpDistance <= 5000)
        {
            float wholeThousandsDistance = Mathf.Floor((jumpDistance - 1) / 1000f) * 1000f;
            duration = wholeThousandsDistance / Gamification.VelocityForJumpDistance(jumpDistance);
        }
        else if (jumpDistance <= 10000f)
        {
            // For 8500, the duration is 8 + (8 − 6) = 10. Up to 7000 the value is interpolated
            // instead, so 6500 gives 8.5.
            float wholeThousands = Mathf.Floor((jumpDistance - 1) / 1000f);
            duration = 8f + (wholeThousands - 6f);
            if (jumpDistance <= 7000f)
            {
                duration = 8f + (jumpDistance - 6000f) / 1000f;
            }
        }
        else
        {
            // Grows with the square root: 40000 gives 20, while one million gives 100, which the
            // cap lowers to 60.
            duration = Mathf.Round(Mathf.Sqrt(jumpDistance) / 10f);
        }

        if (duration > 60)
        {
            duration = 60;
        }
        return duration;
    }

}

/*
 * Holds a 3D position and an angle in degrees that other code reads through Position and Angle.
 * SetCamData centers the camera over the bounds of the road vertices and then starts a transition.
 * MoveTransition and AngleTransition store a start and an end and set a 0..1 progress value, which
 * Update advances and interpolates. While either transition runs, Update skips all input.
 * Afterwards it handles zoom, Ctrl movement and mouse look, and counts down any shake started by
 * DoShake into the offset exposed by GetShakeVector.
 */
using System;
using SFML.Window;
using SFML.System;
using SFML.Graphics;

// Defines orientation.
namespace privalia
{
    public class Camera
    {
        /// <summary>
        /// When set, DoShake returns at once and no shake starts.
        /// </summary>
        private bool debugShakeOff;
        public Vector3f Position
        {
            get
            {
                return position;
            }
        }

        public Vector3f Angle
        {
            get
            {
                return angle;
            }
        }
        /// <summary>
        /// Angle X is pitch, kept within ±89.99 by mouse look, and angle Z is yaw, wrapped into
        /// 0..360. Position Z is a negative height: it starts at -320, and MoveTransition keeps the
        /// end Z at -128 or below.
        /// </summary>
        Vector3f position, angle;
        /// <summary>
        /// Progress of the position transition. Any value of 1 or more means idle, so Update leaves
        /// position alone.
        /// </summary>
        float positionTransition;
        Vector3f startPosition, endPosition;

        float angleTransition;
        Vector3f startAngle, endAngle;
        const float PI_TIMES_180 = (float)(Math.PI * 180.0);

        const int DEFAULTHEIGHT = 320;
        /// <summary>
        /// The highest end Z allowed in MoveTransition: a request for -50 becomes -128.
        /// </summary>
        const int ZOOM_CLOSEST = 128;
        const int ZOOM_STEPAMOUNT = 128;
        /// <summary>
        /// The duration passed to Helpers.Transition for both transitions. MoveTransition sets it
        /// to 1000, so any later angle transition uses 1000 as well.
        /// </summary>
        private int zoomTime = 150;
        const float CAMSPEED = 0.4f;

        /// <summary>
        /// The negated midpoint of the road bounds, set by SetCamData; ResetCamera moves to it.
        /// </summary>
        Vector2i centerPoint;

        // Camera shake:
        int shakeTimer;
        float shakeAmount;
        /// <summary>
        /// Rebuilt on every Update while shakeTimer is positive and zeroed once it runs out.
        /// </summary>
        Vector2f shakeVector;

        /// <summary>
        /// Constructs the camera.
        /// </summary>
        public Camera()
        {
            // Starting at 1 marks both transitions idle, so Update does not interpolate between
            // start and end values that were never set.
            positionTransition = 1;
            startPosition = new Vector3f(0, 0, 0);
            endPosition = new Vector3f(0, 0, 0);
            position = new Vector3f(0, 0, -DEFAULTHEIGHT);
            angle = new Vector3f(90, 0, 0);

            angleTransition = 1;
            // Errors if these aren't set in the constructor
        }

        // Resets camera position and angle to the default view
        private void ResetCamera()
        {
            AudioManager.PlaySound("whoosh");
            // Starting both transitions makes Update ignore input until both finish.
            MoveTransition(centerPoint.X, centerPoint.Y, -DEFAULTHEIGHT);
            AngleTransition(90, 0, 0);
        }

        /// <summary>
        /// Loads in necessary information for the camera from the terrain array.
        /// </summary>
        /// <param name="roads"></param>
        public void SetCamData(Vertex[] roads)
        {
            // Find the boundary of the world.
            float confirmedMinX = int.MaxValue, confirmedMaxX = -1, confirmedMinY = int.MaxValue, confirmedMaxY = -1;
            // The bounds start at int.MaxValue and -1, so the first vertex replaces them and each
            // later vertex can only widen them.
            for (int i = 0; i < roads.Length; i++)
            {
                Vector2f curPosition = roads[i].Position;
                if (curPosition.X < confirmedMinX)
                    confirmedMinX = curPosition.X;
                if (curPosition.X > confirmedMaxX)
                    confirmedMaxX = curPosition.X;
                if (curPosition.Y < confirmedMinY)
                    confirmedMinY = curPosition.Y;
                if (curPosition.Y > confirmedMaxY)
                    confirmedMaxY = curPosition.Y;
            }
            centerPoint = new Vector2i();
            // The midpoint of the bounds. For X in 0..1000, the center is 500, which is then negated.
            centerPoint.X = (int)((confirmedMaxX + confirmedMinX) / 2);
            centerPoint.Y = (int)((confirmedMaxY + confirmedMinY) / 2);
            centerPoint.X = -centerPoint.X;
            centerPoint.Y = -centerPoint.Y;

            // Runs after centerPoint is set, so the camera moves toward the new center.
            ResetCamera();
        }
        /// <summary>
        /// Takes effect at once, but while a position transition runs the next Update overwrites it
        /// with the interpolated value.
        /// </summary>
        public void SetPosition(float x, float y, float z)
        {
            position.X = x;
            position.Y = y;
            position.Z = z;
        }
        public void MoveTransition(int x, int y, int z)
        {
            positionTransition = 0;
            // The start is truncated to whole numbers, so a position of 12.7 starts the transition
            // from 12.
            startPosition.X = (int)position.X;//Set as current
            startPosition.Y = (int)position.Y;
            startPosition.Z = (int)position.Z;


            endPosition.X = x;
            endPosition.Y = y;
            endPosition.Z = z;

            if (endPosition.Z > -ZOOM_CLOSEST)
            {
                endPosition.Z = -ZOOM_CLOSEST;
            }

            zoomTime = 1000;
        }
        public void AngleTransition(float x, float y, float z)
        {
            angleTransition = 0;
            // Vector3f is a struct, so this copies the current angle, and later changes to angle
            // do not alter the start.
            startAngle = this.Angle;
            endAngle = new Vector3f(x, y, z);
        }
        public Vector2f GetShakeVector
        {
            get
            {
                return this.shakeVector;
            }
        }
        /// <summary>
        /// Does a camera shake.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="amount"></param>
        public void DoShake(int time, float amount)
        {
            if (debugShakeOff)
                return;
            shakeTimer = time;
            shakeAmount = amount;
        }
        /// <summary>
        /// Updates movement and does shake-related calculations.
        /// </summary>
        /// <param name="elapsedTime"></param>
        public void Update(int elapsedTime)
        {
            // Progress is advanced by Helpers.Transition over zoomTime, and each axis is
            // interpolated linearly between start and end.
            if (positionTransition < 1)
            {
                positionTransition = Helpers.Transition(elapsedTime, positionTransition, zoomTime);
                this.position.X = Helpers.Lerp(startPosition.X, endPosition.X, positionTransition);
                this.position.Y = Helpers.Lerp(startPosition.Y, endPosition.Y, positionTransition);
                this.position.Z = Helpers.Lerp(startPosition.Z, endPosition.Z, positionTransition);
            }

            if (angleTransition < 1)
            {
                angleTransition = Helpers.Transition(elapsedTime, angleTransition, zoomTime);

                angle.X = Helpers.Lerp(startAngle.X, endAngle.X, angleTransition);
                angle.Y = Helpers.Lerp(startAngle.Y, endAngle.Y, angleTransition);
                // Yaw is interpolated in radians with TurnToFaceTransition and then converted
                // back, while pitch and roll use plain Lerp.
                angle.Z = Helpers.RadianToDegree(Helpers.TurnToFaceTransition(
                    Helpers.DegreeToRadian(startAngle.Z),
                    Helpers.DegreeToRadian(endAngle.Z),
                    angleTransition));
            }
            // While any transition runs, no key, mouse or shake handling happens, so the shake
            // timer pauses as well.
            if (positionTransition < 1 || angleTransition < 1)
            {
                return;
            }

            // Test: Reset Angle
            if (InputManager.PressKey(Keyboard.Key.BackSpace))
            {
                AngleTransition(90, 0, 0);
            }

            //Zoom in on cam
            if (InputManager.HoldKey(Keyboard.Key.Add))
            {
                // Zoom moves 0.1 per elapsed unit, so an elapsed time of 16 shifts Z by 1.6. The
                // ZOOM_CLOSEST limit is not applied here.
                position.Z += elapsedTime * .1f;
            }

            else if (InputManager.HoldKey(Keyboard.Key.Subtract))
            {
                position.Z += elapsedTime * -.1f;
            }

            // Shake vector:
            shakeTimer -= elapsedTime;
            if (shakeTimer > 0)
            {
                shakeVector.X = Helpers.RandFloat(-shakeAmount / 4, shakeAmount / 4);
                shakeVector.Y = Helpers.RandFloat(-shakeAmount, shakeAmount);
            }
            else
                shakeVector = new Vector2f(0, 0);

            // Moves forward, back, left, and right.
            float fwd = 0;
            // Moving needs either Control key held together with W/Up (forward) or S/Down (back).
            if (InputManager.HoldKey(Keyboard.Key.RControl) || InputManager.HoldKey(Keyboard.Key.LControl))
            {
                if (InputManager.HoldKey(Keyboard.Key.W) || InputManager.HoldKey(Keyboard.Key.Up))
                {
                    fwd = -CAMSPEED;
                }
                else if (InputManager.HoldKey(Keyboard.Key.S) || InputManager.HoldKey(Keyboard.Key.Down))
                {
                    fwd = CAMSPEED;
                }
            }
            if (fwd != 0)
            {
                float angled = angle.Z;
                angled = angled / 180 * (float)Math.PI;
                // Movement follows the yaw: at angle.Z 0, sin is 0 and cos is 1, so forward with
                // an elapsed time of 10 changes only Y, by -0.4 × 10 = -4.
                position.X += (float)Math.Sin(angled) * fwd * elapsedTime;
                position.Y += (float)Math.Cos(angled) * fwd * elapsedTime;
            }

            float dx = 0;
            if (InputManager.HoldKey(Keyboard.Key.RControl) || InputManager.HoldKey(Keyboard.Key.LControl))
            {
                if (InputManager.HoldKey(Keyboard.Key.A) || InputManager.HoldKey(Keyboard.Key.Left))
                {
                    dx = CAMSPEED;
                }
                else if (InputManager.HoldKey(Keyboard.Key.D) || InputManager.HoldKey(Keyboard.Key.Right))
                {
                    dx = -CAMSPEED;
                }
            }
            if (dx != 0)
            {
                // Strafing uses yaw + 90: at angle.Z 0 this gives sin 1 and cos 0, so A moves only
                // X, by +0.4 per elapsed unit.
                float angled = (angle.Z + 90);
                angled = angled / 180 * (float)Math.PI;
                position.X += (float)Math.Sin(angled) * dx * elapsedTime;
                position.Y += (float)Math.Cos(angled) * dx * elapsedTime;
            }

            // Does the camera move + angle

            //Adjusts angle based on mouse position
            if (!InputManager.HoldKey(Keyboard.Key.LControl)) return;
            // Reached only while left Control is held: right Control moves the camera but never
            // rotates it.
            angle.Z += InputManager.MouseDelta.X;
            angle.X += InputManager.MouseDelta.Y;
            // A single add or subtract wraps the yaw, and pitch stops short of ±90.
            if (angle.Z < 0) angle.Z += 360;
            if (angle.Z > 360) angle.Z -= 360;
            if (angle.X > 89.99f) angle.X = 89.99f;
            if (angle.X < -89.99f) angle.X = -89.99f;
        }
    }
}

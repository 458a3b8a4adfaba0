/*
 * Base class for screens that move through a transition state machine. In TransitionOn the
 * transition value rises until it reaches 1 and the state becomes Active; in TransitionOff it
 * falls until it reaches 0 and the state becomes Deactivated. Update drives this through the
 * private UpdateTransition, so a subclass that overrides Update must call the base version to keep
 * transitions moving. ExitScreen starts the transition off, while KillScreen sets Deactivated at
 * once.
 */
using SFML.Window;
using SFML.Graphics;
using SFML.System;
using SFML.Audio;

namespace privalia
{
    public abstract class Screen
    {
        public int transitionOnTime = 200;
        /// <summary>
        /// Durations handed to Helpers.Transition; the off time is passed negated, which
        /// UpdateTransition pairs with the check for reaching 0.
        /// </summary>
        public int transitionOffTime = 100;

        private ScreenState state;
        private float transition;
        private ScreenManager screenManager;

        public ScreenState State
        {
            get
            {
                return state;
            }
        }

        public float Transition
        {
            get
            {
                return transition;
            }
        }

        public ScreenManager Screenmanager
        {
            get
            {
                return screenManager;
            }
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Only stores the reference; Screenmanager returns null until this has been called.
        /// </summary>
        public void SetScreenManager(ScreenManager mgr)
        {
            screenManager = mgr;
        }

        public virtual void ExitScreen()
        {
            state = ScreenState.TransitionOff;
        }

        public virtual void KillScreen()
        {
            state = ScreenState.Deactivated;
        }

        public virtual void Exited()
        {
        }

        public virtual void PositionMenuItems()
        {
        }

        public virtual void LostFocus()
        {
        }

        public virtual void Update(int elapsedTime)
        {
            UpdateTransition(elapsedTime);
        }

        public virtual void UpdateInput(int elapsedTime)
        {
        }

        private void UpdateTransition(int elapsedTime)
        {
            if (state == ScreenState.TransitionOn)
            {
                transition = Helpers.Transition(elapsedTime, transition, transitionOnTime);
                if (transition >= 1)
                {
                    state = ScreenState.Active;
                }
            }
            else if (state == ScreenState.TransitionOff)
            {
                transition = Helpers.Transition(elapsedTime, transition, -transitionOffTime);
                if (transition <= 0)
                {
                    state = ScreenState.Deactivated;
                }
            }
        }

        public virtual void Draw2D(int elapsedTime)
        {
        }

        public virtual void Draw3D(int elapsedTime)
        {
        }
    }
}

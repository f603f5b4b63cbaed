/*
 * Script steps that ScriptProcessor runs one at a time from the head of its queue. Each frame the
 * head's Update is called, and once it sets Completed it is removed. Most steps apply one change
 * and complete on their first Update. The two wait steps stay at the head across frames, holding
 * back every later step.
 */
using Microsoft.Xna.Framework;

namespace GrowaloneXNAEdition
{
    public class Command
    {
        /// <summary>
        /// Read by ScriptProcessor after each Update; setting it true removes the command from the
        /// queue that same frame.
        /// </summary>
        public bool Completed = false;
        public bool Started = false;

        public Command()
        {

        }

        public virtual void Update(GameTime gameTime)
        {

        }

        /// <summary>
        /// ScriptProcessor calls this when the command is queued, not when it reaches the head, so
        /// Started is already true while earlier commands still run.
        /// </summary>
        public virtual void Start()
        {
            Started = true;
        }
    }

    public class Command_Wait : Command
    {
        public double Timer;
        public double WaitHowLong;

        public Command_Wait(double dur)
        {
            WaitHowLong = dur;
        }

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Time only accrues while this command is the queue head, so the wait starts when it gets
        /// there. Example: WaitHowLong 1 with 0.25 s frames completes on the 4th Update; a duration
        /// of zero or less completes on the first.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            Timer += gameTime.ElapsedGameTime.TotalSeconds;
            if (Timer >= WaitHowLong)
                Completed = true;
        }
    }

    public class Command_WaitTillPropertyTrue : Command
    {
        public MBool prop;

        public Command_WaitTillPropertyTrue(MBool @bool)
        {
            prop = @bool;
        }

        /// <summary>
        /// Polled every frame while at the head; the queue stalls until prop.value is seen true.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (prop.value)
                Completed = true;
        }
    }

    public class Command_SetStarCuts : Command
    {
        public bool value;

        public Command_SetStarCuts(bool @bool)
        {
            value = @bool;
        }

        public override void Update(GameTime gameTime)
        {
            Growalone.scriptProcessor.StarCuts = value;
            Completed = true;
        }
    }

    public class Command_SetScale : Command
    {
        public Platformer p;
        public float scale;

        public Command_SetScale(Platformer p, float sc)
        {
            this.p = p;
            this.scale = sc;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            p.curScale = scale;

            Completed = true;
        }
    }

    public class Command_SetVelocity : Command
    {
        public Platformer p;
        public float vx;
        public float vy;

        public Command_SetVelocity(Platformer p, float vx, float vy)
        {
            this.p = p;
            this.vx = vx;
            this.vy = vy;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            p.fPlayerVelX = vx;
            p.fPlayerVelY = vy;

            Completed = true;
        }
    }

    public class Command_SetPropertyMBool : Command
    {
        public MBool prop;
        public bool val;

        public Command_SetPropertyMBool(MBool @bool, bool value)
        {
            this.prop = @bool;
            this.val = value;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            prop.value = val;

            Completed = true;
        }
    }
}

/*
 * Simulates responses for each of the four PlayerIndex slots, with the chance and timing of a
 * response fixed by the difficulty passed to the constructor. UpdateResponses rolls three things
 * for every slot: whether it responds, the time it takes, and whether it is correct. It writes
 * these into two dictionaries that callers read through the properties, and ResetResponses zeroes
 * them again. The two calls are meant to alternate, because UpdateResponses only ever sets
 * correctness to true and only overwrites the times of slots that respond, so without a reset
 * earlier results carry over.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ObneRa;
using ERS.Components.Entity;
#endregion

namespace ERS.Components.Screens.Gameplay
{
    public class VIManager
    {
        #region Constants

        /// <summary>
        /// Each difficulty has four values: a percentage chance to respond, the lower and upper
        /// bound of the response time drawn when it does, and a percentage chance that the response
        /// is correct. Harder settings respond more often, sooner and more accurately.
        /// </summary>
        private const float EASY_RESPONSE_RATE = 70;
        private const float EASY_MIN_RESPONSE_TIME = 1250;
        private const float EASY_MAX_RESPONSE_TIME = 1500;
        private const float EASY_RESPONSE_CORRECT_RATE = 25;

        private const float NORMAL_RESPONSE_RATE = 80;
        private const float NORMAL_MIN_RESPONSE_TIME = 1000;
        private const float NORMAL_MAX_RESPONSE_TIME = 1250;
        private const float NORMAL_RESPONSE_CORRECT_RATE = 50;

        private const float HARD_RESPONSE_RATE = 90;
        private const float HARD_MIN_RESPONSE_TIME = 750;
        private const float HARD_MAX_RESPONSE_TIME = 1000;
        private const float HARD_RESPONSE_CORRECT_RATE = 75;

        #endregion

        #region Fields

        /// <summary>
        /// These stay 0 if the constructor gets a difficulty other than 0, 1 or 2. With
        /// responseRate at 0 the test rateTest &lt; 0 never passes, so no slot ever responds.
        /// </summary>
        float responseRate = 0;
        float minimumResponseTime = 0;
        float maximumResponseTime = 0;
        float responseCorrectRate = 0;

        /// <summary>
        /// Keyed by PlayerIndex.One through Four. The constructor adds all four keys, so the
        /// indexer writes in UpdateResponses and ResetResponses never meet a missing key.
        /// </summary>
        Dictionary<PlayerIndex, float> viResponseTimes = new Dictionary<PlayerIndex, float>();
        Dictionary<PlayerIndex, bool> viCorrectResponse = new Dictionary<PlayerIndex, bool>();

        bool viActive = false;

        #endregion
        #region Property Region

        public float VIReadyResponseTime
        {
            // Fixed at 150 whatever the difficulty.
            get { return 150; }
        }
        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later updates, and any change
        /// they make lands in this manager's state.
        /// </summary>
        public Dictionary<PlayerIndex, float> VIResponseTimes
        {
            get { return viResponseTimes; }
        }
        public Dictionary<PlayerIndex, bool> VICorrectResponse
        {
            get { return viCorrectResponse; }
        }
        public bool VIActive
        {
            get { return viActive; }
        }
        #endregion

        public VIManager(int difficulty)
        {
            if (difficulty == 0)
            {
                responseRate = EASY_RESPONSE_RATE;
                minimumResponseTime = EASY_MIN_RESPONSE_TIME;
                maximumResponseTime = EASY_MAX_RESPONSE_TIME;
                responseCorrectRate = EASY_RESPONSE_CORRECT_RATE;
            }
            else if (difficulty == 1)
            {
                responseRate = NORMAL_RESPONSE_RATE;
                minimumResponseTime = NORMAL_MIN_RESPONSE_TIME;
                maximumResponseTime = NORMAL_MAX_RESPONSE_TIME;
                responseCorrectRate = NORMAL_RESPONSE_CORRECT_RATE;
            }
            else if (difficulty == 2)
            {
                responseRate = HARD_RESPONSE_RATE;
                minimumResponseTime = HARD_MIN_RESPONSE_TIME;
                maximumResponseTime = HARD_MAX_RESPONSE_TIME;
                responseCorrectRate = HARD_RESPONSE_CORRECT_RATE;
            }

            for (PlayerIndex pi = PlayerIndex.One; pi <= PlayerIndex.Four; pi++)
            {
                viResponseTimes.Add(pi, 0);
                viCorrectResponse.Add(pi, false);
            }
        }
        public void UpdateResponses()
        {
            viActive = true;
            // Seeded from the low 32 bits of the clock's tick count, since the long is cast to
            // int.
            Random random = new Random((int)DateTime.Now.Ticks);
            for (PlayerIndex pi = PlayerIndex.One; pi <= PlayerIndex.Four; pi++)
            {
                // Next(0, 101) yields 0 to 100 inclusive, which is 101 values. On Easy,
                // responseRate 70 passes for 0 to 69, so 70 of 101 rolls respond, just under 70%.
                int rateTest = random.Next(0, 101);
                //Contestant responds
                if (rateTest < responseRate)
                {
                    // The upper bound is exclusive, so on Easy the time lands between 1250 and
                    // 1499. A slot that does not respond keeps whatever time it already had, which
                    // is 0 after a reset.
                    viResponseTimes[pi] = random.Next((int)minimumResponseTime, (int)maximumResponseTime);
                    //Response is correct
                    int responseTest = random.Next(0, 101);
                    // This is the same 101-value roll: Normal's 50 passes for 0 to 49. A wrong
                    // response leaves the flag untouched rather than writing false.
                    if (responseTest < responseCorrectRate)
                    {
                        viCorrectResponse[pi] = true;
                    }
                }
            }
        }
        public void ResetResponses()
        {
            // Clears the active flag and returns every slot to the constructor's state of time 0
            // and not correct.
            viActive = false;
            for (PlayerIndex pi = PlayerIndex.One; pi <= PlayerIndex.Four; pi++)
            {
                viResponseTimes[pi] = 0;
                viCorrectResponse[pi] = false;
            }
        }
    }
}

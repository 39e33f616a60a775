/*
 * Holds six static lock-bit states and decodes bit pairs into protection modes: LB1 with LB2 gives
 * LBMode, BLB01 with BLB02 gives BLB0Mode, and BLB11 with BLB12 gives BLB1Mode. All state is
 * static, so every reader sees the last value any code set.
 */
namespace ATMega
{
    class LockBits
    {

        /// <summary>
        /// PROGRAMMED is 0, so each static bit starts out PROGRAMMED until set; with no setup,
        /// LBMode yields PROGRAMMING_VERIFICATION and both BLB modes yield SPM_LPM_NOT_ALLOWED.
        /// </summary>
        public enum State { PROGRAMMED = 0, UNPROGRAMMED = 1 };

        public static State BLB12 { get; set; }
        public static State BLB11 { get; set; }
        public static State BLB02 { get; set; }
        public static State BLB01 { get; set; }
        public static State LB2 { get; set; }
        public static State LB1 { get; set; }

        public enum LBProtection { NO_LOCK, PROGRAMMING, PROGRAMMING_VERIFICATION, UNDEFINED };
        /// <summary>
        /// Decodes the LB1/LB2 pair; for example, LB1 unprogrammed with LB2 programmed gives
        /// PROGRAMMING.
        /// </summary>
        public static LBProtection LBMode
        {
            get
            {
                if (LB1 == State.UNPROGRAMMED && LB2 == State.UNPROGRAMMED)
                {
                    return LBProtection.NO_LOCK;
                }
                if (LB1 == State.UNPROGRAMMED && LB2 == State.PROGRAMMED)
                {
                    return LBProtection.PROGRAMMING;
                }
                if (LB1 == State.PROGRAMMED && LB2 == State.PROGRAMMED)
                {
                    return LBProtection.PROGRAMMING_VERIFICATION;
                }
                // Reached when LB1 is programmed but LB2 is not, a pair this decoding gives no
                // meaning.
                return LBProtection.UNDEFINED;
            }
        }

        public enum BLBProtection { ALLOWED, SPM_NOT_ALLOWED, SPM_LPM_NOT_ALLOWED, LPM_NOT_ALLOWED, UNDEFINED };
        /// <summary>
        /// Each test names both bits, so the four combinations are exclusive and their order does
        /// not change the result.
        /// </summary>
        public static BLBProtection BLB0Mode
        {
            get
            {
                if (BLB01 == State.UNPROGRAMMED && BLB02 == State.UNPROGRAMMED)
                {
                    return BLBProtection.ALLOWED;
                }
                if (BLB01 == State.UNPROGRAMMED && BLB02 == State.PROGRAMMED)
                {
                    return BLBProtection.SPM_NOT_ALLOWED;
                }
                if (BLB01 == State.PROGRAMMED && BLB02 == State.PROGRAMMED)
                {
                    return BLBProtection.SPM_LPM_NOT_ALLOWED;
                }
                if (BLB01 == State.PROGRAMMED && BLB02 == State.UNPROGRAMMED)
                {
                    return BLBProtection.LPM_NOT_ALLOWED;
                }
                // Reached only if a bit holds a value outside the two named State members.
                return BLBProtection.UNDEFINED;
            }
        }

        /// <summary>
        /// Same table as BLB0Mode, applied to BLB11 and BLB12.
        /// </summary>
        public static BLBProtection BLB1Mode
        {
            get
            {
                if (BLB11 == State.UNPROGRAMMED && BLB12 == State.UNPROGRAMMED)
                {
                    return BLBProtection.ALLOWED;
                }
                if (BLB11 == State.UNPROGRAMMED && BLB12 == State.PROGRAMMED)
                {
                    return BLBProtection.SPM_NOT_ALLOWED;
                }
                if (BLB11 == State.PROGRAMMED && BLB12 == State.PROGRAMMED)
                {
                    return BLBProtection.SPM_LPM_NOT_ALLOWED;
                }
                if (BLB11 == State.PROGRAMMED && BLB12 == State.UNPROGRAMMED)
                {
                    return BLBProtection.LPM_NOT_ALLOWED;
                }
                return BLBProtection.UNDEFINED;
            }
        }
        
    }
}

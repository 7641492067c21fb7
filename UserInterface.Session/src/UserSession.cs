using System;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;

namespace Norvatec.FlowGate500.UserInterface.Session
{
    /// <summary>
    /// The session of the program: the meter the login connected and the user level it logged in
    /// with.
    /// </summary>
    public static class UserSession
    {
        public static IMeter ConnectedMeter { get; set; }

        public static bool IsEvcMeter
        {
            get { return ConnectedMeter != null && ConnectedMeter.IsEVC; }
        }

        /// <summary>
        /// The display region of the connected meter (REG_LCD_REGION); 0 while no meter or no
        /// value is there.
        /// </summary>
        public static int LcdRegion
        {
            get
            {
                if (ConnectedMeter == null || ConnectedMeter.Values == null || !ConnectedMeter.Values.Contains(RegKey.REG_LCD_REGION)
                    || ConnectedMeter.Values[RegKey.REG_LCD_REGION].Value == null)
                {
                    return 0;
                }

                return Convert.ToInt32(ConnectedMeter.Values[RegKey.REG_LCD_REGION].Value);
            }
        }

        public static Users LoggedInUser { get; set; }
    }
}

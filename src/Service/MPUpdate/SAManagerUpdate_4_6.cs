/*
 * Runs the shared user privilege value conversion as the SA manager 4.6 step.
 */
using QuaneRen.MP2003.Globals;
using QuaneRen.Globals;

namespace QuaneRen.MP2003.Update
{
	internal class SAManagerUpdate_4_6 : UserPvgParentUpdate
	{
        public SAManagerUpdate_4_6()
            : base("4.6", SystemType.SAManager)
        {
		}
	}
}

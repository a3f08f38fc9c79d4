/*
 * Interfaces for calling numbered script functions and for reading or writing integer flags.
 */
namespace JaldaVel.Script
{
	public interface IFunctor
	{
		int CallFunction(int funcId, ScriptData script, Sentence line);
	}

	public interface ILoader
	{
		int GetFlag(int no);
		void SetFlag(int no, int value);
	}
}

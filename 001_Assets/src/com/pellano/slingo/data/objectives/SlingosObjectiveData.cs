/*
 * An ObjectiveData with a target Slingo count, printed for example as "3 Slingos objective".
 */
namespace com.pellano.slingo.data.objectives
{
	public class SlingosObjectiveData : ObjectiveData
	{
		public SlingosObjectiveData(ObjectiveType type,int numSlingos)
			:base(type)
		{
			TargetNumSlingos = numSlingos;
		}
		public int TargetNumSlingos{
			get;private set;
		}
		
		public override string ToString()
		{
			return TargetNumSlingos.ToString()+" Slingos objective";
		}
	}
}

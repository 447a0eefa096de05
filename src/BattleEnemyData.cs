/*
 * Holds a list of EnemyData entries and counts as valid only when that list has at least one
 * entry.
 */
using System.Collections;

public class BattleEnemyData : AbstractData 
{
	public ArrayList enemyDataList = new ArrayList();

	/*
	this function is only for debug
	*/
	public void printData(){
		for(int i=0; i<enemyDataList.Count; i++){
			((EnemyData)(enemyDataList[i])).printEnemyData ();
		}
	}

	public override bool validateData(){
		if(this.enemyDataList.Count > 0){
			return true;
		}
		return false;
	}
}

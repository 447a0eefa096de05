/*
 * Wraps a quiz list, valid only when that list is non-empty.
 */
using System.Collections;

public class BattleQuizData : AbstractData
{
    public ArrayList quizDataList = new ArrayList();
    
    public override bool validateData(){
        if(this.quizDataList.Count > 0){
            return true;
        }
        return false;
    }
}

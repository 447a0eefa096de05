/*
 * Sends a parental-password request to the server and hands the parsed reply to
 * NetworkRequestManager. The caller sets type before request2Server, which picks the check or set
 * endpoint and opens the connection. When the reply arrives, doAction turns the decrypted JSON
 * into a result code and, on success, an optional user status.
 */
using UnityEngine;
using System.Security.Cryptography;


public class ParentalPasswordAction : AbstractNetworkAction
{
    public const int TYPE_SETORUPDATEPASSWORD = 0;
    public const int TYPE_CHECKPASSWORD = 1;

    public int type;

    public ParentalPasswordAction()
    {

    }

    public void request2Server()
    {
        // Any type other than TYPE_CHECKPASSWORD goes to the set endpoint, including values
        // outside the two constants.
        if (type == TYPE_CHECKPASSWORD)
        {
            url = HOST + "/parentalpassword/checkpassword";
        }
        else
        {
            url = HOST + "/parentalpassword/setpassword";
        }

        openConnection();
    }

    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonResult = decrypt2JSON(rawDecryptedData);

        int resultData = (int)jsonResult.GetField(RESULTDATA).n;

        if (resultData < 0)
        {
            // On a negative result the secondary code, when present, replaces the primary one, and
            // no user status is passed.
            if (jsonResult.HasField(SECONDARY_RESULTDATA))
            {
                resultData = (int)jsonResult.GetField(SECONDARY_RESULTDATA).n;
            }

            NetworkRequestManager.GetInstance().recieveParentalPassword(resultData, null);
        }
        else
        {
            UserStatusData userData = null;

            // userData stays null when a successful reply has no UserStatus field.
            if (jsonResult.HasField("UserStatus"))
            {
                userData = new UserStatusData();
                userData.json2User(jsonResult.GetField("UserStatus"));
            }

            NetworkRequestManager.GetInstance().recieveParentalPassword(resultData, userData);
        }
    }
}

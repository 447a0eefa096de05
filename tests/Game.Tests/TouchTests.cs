/*
 * The fixture builds a camera, a GUI controller that sees only layer 8 (mask 256) and the
 * Agreement view with OK and Back buttons on that layer, then opens it with a callback that
 * records the result; each test sends a tap or the back key and steps the engine.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Touches reach the game through its GUI controller: a tap on a button calls the handler the button names, the
// back key the newest button linked to it. Shown here on the terms-of-use screen of the prologue.
[Collection("Engine")]
public class TouchTests : EngineTest
{
	readonly GameObject m_Agreement;
	int m_Result;
	bool m_Closed;

	public TouchTests()
	{
		Object.Instantiate(View("Scene", @"{'children': [
			{'name': 'UICamera', 'position': [0, 0, -100], 'components': [{'Camera': {'orthographic': true, 'orthographicSize': 400}}]},
			{'name': 'GUIController', 'components': [{'EX2D_GUIController': {'GUICamera': 'UICamera', 'GUILayerMask': 256}}]},
			{'name': 'PT', 'components': [{'ex2dptContainer': {}}]}]}"));
		m_Agreement = (GameObject)Object.Instantiate(View("Prefabs/Tutorial/Agreement", @"{'components': [{'Agreement': {'obj_ageement_check': 'Check/Mark'}}],
			'children': [
				{'name': 'Check', 'children': [{'name': 'Mark'}]},
				{'name': 'OK', 'layer': 8, 'position': [0, -200, 0], 'components': [{'BoxCollider': {'size': [200, 60, 1]}},
					{'EX2D_Button': {'CallBackClass': '', 'MethodToInvoke': 'OnPressedOK'}}]},
				{'name': 'Back', 'layer': 8, 'position': [-200, 350, 0], 'components': [{'BoxCollider': {'size': [80, 80, 1]}},
					{'EX2D_Button': {'CallBackClass': '', 'MethodToInvoke': 'OnBackButton', 'IsLinkedInBackButton': true}}]}]}"));
		m_Agreement.GetComponent<Agreement>().Open((result, agreed) => { m_Result = result; m_Closed = true; });
		EngineLoop.Step();
	}

	[Fact]
	public void TapOnOkAcceptsTheTerms()
	{
		// The callback runs only on the second step after the tap, and the view is gone one step
		// later.
		Assert.True(EngineHost.Tap("OK"));
		EngineLoop.Step();
		Assert.False(m_Closed);
		EngineLoop.Step();
		Assert.True(m_Closed);
		Assert.Equal(1, m_Result);
		EngineLoop.Step();
		Assert.False(m_Agreement);
	}

	[Fact]
	public void BackKeyLeavesTheTerms()
	{
		// Back is the only button linked to the back key, so the key reaches OnBackButton, and the
		// result is -1.
		EngineHost.Back();
		EngineLoop.Step();
		Assert.True(m_Closed);
		Assert.Equal(-1, m_Result);
	}

	[Fact]
	public void TapOnAButtonOutsideTheControllersLayersDoesNothing()
	{
		// On layer 0, OK falls outside mask 256, so Tap still finds the object and returns true,
		// yet no handler runs.
		m_Agreement.transform.Find("OK").gameObject.layer = 0;
		Assert.True(EngineHost.Tap("OK"));
		EngineLoop.Run(0.2f);
		Assert.False(m_Closed);
	}
}

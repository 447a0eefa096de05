/*
 * Sends option-setting, parental-password and purchase-list requests, and loads batches of images,
 * for NetworkRequestManager. Each request uses an action object that posts to the server, plus an
 * IteratorTasks task started as a coroutine on gameObject. Settings requests keep the caller's
 * delegate in a shared field and a status that goes 0, then 1; recieveSetOptionSettings and
 * recieveListPurchaseItem later set it to 2. Image loaders count completions in closure-shared
 * locals, then a checker method reports, reruns the whole call, or returns an error code that
 * opens a dialog. requestImagesByPathSuccessively instead runs its tasks one at a time through
 * member fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class NetworkRequestManager {

	/// <summary>
	/// The status and delegate are stored before posting. On a task error the delegate gets the
	/// ExceptionHandler code with a null second argument, then is cleared so it fires only once. A
	/// successful completion does nothing inside OnComplete.
	/// </summary>
	public void requestCheckParentPassword(string password, ParentalPasswordDelegate _parentalPasswordDelegate) {

		parentalPasswordStatus = 0;
		parentalPasswordDelegate = _parentalPasswordDelegate;

		ParentalPasswordAction parentalPasswordAction = new ParentalPasswordAction();
		parentalPasswordAction.type = 1;

		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData ("password", password));
		parentalPasswordAction.preparePostData(postDataList);

		parentalPasswordAction.request2Server();

		IteratorTasks.Task parentalPasswordTask = new IteratorTasks.Task<WWW>(parentalPasswordAction.WaitForNetworkConnection).OnComplete(t => {
			
			if(t.Error != null) {
				parentalPasswordStatus = ExceptionHandler(t.Error);
				if(parentalPasswordDelegate != null) {
					parentalPasswordDelegate(parentalPasswordStatus, null);
					parentalPasswordDelegate = null;
				}
			}
		});

		// Status is set to 1 before StartCoroutine, so an error code that OnComplete writes later
		// replaces the 1 rather than being overwritten by it.
		parentalPasswordStatus = 1;
		gameObject.StartCoroutine(parentalPasswordTask);
	}


	/// <summary>
	/// setOptionSettingsDelegate and setOptionSettingsStatus are shared with
	/// requestSetParentalPassFlag and requestSetStopperFlag. Starting any of the three while
	/// another is pending replaces the earlier delegate, so only the last caller is answered.
	/// </summary>
	public void requestSetOptionSettings(int stopperFlag, int parentalPasswordFlag, SetOptionSettingsDelegate _setOptionSettingsDelegate) {

		setOptionSettingsStatus = 0;
		setOptionSettingsDelegate = _setOptionSettingsDelegate;

		SetOptionSettingsAction setOptionSettingsAction = new SetOptionSettingsAction();

		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData ("parentPassFlag", parentalPasswordFlag));
		postDataList.Add(new PostData ("stopperFlag", stopperFlag));
		setOptionSettingsAction.preparePostData(postDataList);

		setOptionSettingsAction.request2Server();

		IteratorTasks.Task setOptionSettingsTask = new IteratorTasks.Task<WWW>(setOptionSettingsAction.WaitForNetworkConnection).OnComplete(t => {
			
			if(t.Error != null) {
				setOptionSettingsStatus = ExceptionHandler(t.Error);
				if(setOptionSettingsDelegate != null) {
					setOptionSettingsDelegate(setOptionSettingsStatus);
					setOptionSettingsDelegate = null;
				}
			}
		});

		setOptionSettingsStatus = 1;
		gameObject.StartCoroutine(setOptionSettingsTask);
	}

	/// <summary>
	/// Answers whichever of the three setters stored the delegate, then clears it so a second call
	/// does not repeat the answer. Status becomes 2 even when no delegate is stored.
	/// </summary>
	public void recieveSetOptionSettings(int result) {
		
		if(setOptionSettingsDelegate != null) {
			setOptionSettingsDelegate(result);
			setOptionSettingsDelegate = null;
		}
		setOptionSettingsStatus = 2;
	}

	/// <summary>
	/// Works like requestSetOptionSettings, but posts only parentPassFlag, and its answer arrives
	/// through the same shared delegate.
	/// </summary>
	public void requestSetParentalPassFlag(int parentPassFlag, SetOptionSettingsDelegate _setOptionSettingsDelegate) {
		
		setOptionSettingsStatus = 0;
		setOptionSettingsDelegate = _setOptionSettingsDelegate;
		
		SetParentalPassFlagAction setParentalPassAction = new SetParentalPassFlagAction();
		
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData ("parentPassFlag", parentPassFlag));

		setParentalPassAction.preparePostData(postDataList);
		setParentalPassAction.request2Server();
		
		IteratorTasks.Task setParentalPassActionTask = new IteratorTasks.Task<WWW>(setParentalPassAction.WaitForNetworkConnection).OnComplete(t => {
			if(t.Error != null) {
				setOptionSettingsStatus = ExceptionHandler(t.Error);
				if(setOptionSettingsDelegate != null) {
					setOptionSettingsDelegate(setOptionSettingsStatus);
					setOptionSettingsDelegate = null;
				}
			}
		});
		
		setOptionSettingsStatus = 1;
		gameObject.StartCoroutine(setParentalPassActionTask);
	}

	/// <summary>
	/// Works like requestSetOptionSettings, but posts only stopperFlag.
	/// </summary>
	public void requestSetStopperFlag(int stopperFlag, SetOptionSettingsDelegate _setOptionSettingsDelegate) {
		
		setOptionSettingsStatus = 0;
		setOptionSettingsDelegate = _setOptionSettingsDelegate;
		
		SetStopperFlagAction setStopperFlagAction = new SetStopperFlagAction();
		
		ArrayList postDataList = new ArrayList();
		postDataList.Add(new PostData ("stopperFlag", stopperFlag));
		
		setStopperFlagAction.preparePostData(postDataList);
		setStopperFlagAction.request2Server();
		
		IteratorTasks.Task setStopperFlagActionTask = new IteratorTasks.Task<WWW>(setStopperFlagAction.WaitForNetworkConnection).OnComplete(t => {
			
			if(t.Error != null) {
				setOptionSettingsStatus = ExceptionHandler(t.Error);
				if(setOptionSettingsDelegate != null) {
					setOptionSettingsDelegate(setOptionSettingsStatus);
					setOptionSettingsDelegate = null;
				}
			}
		});
		
		setOptionSettingsStatus = 1;
		gameObject.StartCoroutine(setStopperFlagActionTask);
	}


	/// <summary>
	/// Sends no post data. On a task error the delegate receives the error code and a null list.
	/// </summary>
	public void requestListPurchaseItem(ListPurchaseItemDelegate _responceDelegate) {
		
		requestListPurchaseItemStatus = 0;
		listPurchaseItemDelegate = _responceDelegate;
		
		ListPurhcaseItemAction listPurhcaseItemAction = new ListPurhcaseItemAction();

		listPurhcaseItemAction.request2Server();
		
		IteratorTasks.Task listPurhcaseItemActionTask = new IteratorTasks.Task<WWW>(listPurhcaseItemAction.WaitForNetworkConnection).OnComplete(t => {
			
			if(t.Error != null) {
				requestListPurchaseItemStatus = ExceptionHandler(t.Error);
				if(listPurchaseItemDelegate != null) {
					listPurchaseItemDelegate(requestListPurchaseItemStatus, null);
					listPurchaseItemDelegate = null;
				}
			}
		});
		
		requestListPurchaseItemStatus = 1;
		gameObject.StartCoroutine(listPurhcaseItemActionTask);
	}
	
	/// <summary>
	/// Passes the server result and list to the stored delegate once, then sets the status to 2.
	/// </summary>
	public void recieveListPurchaseItem(int result, List<PurchaseItemData> purchaseItemList) {
		
		if(listPurchaseItemDelegate != null) {
			listPurchaseItemDelegate(result, purchaseItemList);
			listPurchaseItemDelegate = null;
		}
		requestListPurchaseItemStatus = 2;
	}


	/// <summary>
	/// Returns false for an empty list, after reporting -20000 with status 2. It also returns false
	/// when createImageRequest gives null for every entry, and returns true once tasks are started.
	/// Each completion passes its texture to setImage, then asks checkImageRecieveResult whether to
	/// finish, rerun, or show a dialog.
	/// </summary>
	public bool requestImageData(ArrayList imageDataList, int imageSizeType, CreateImageRequest createImageRequest, SetImage setImage, RecieveImage recieveImage, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt = 0) {

    	Debug.Log("Network Request : requestImageData()");
		
		if (imageDataList == null || imageDataList.Count <= 0) {
			requestImageStatus = 2;
			imageRequestDelegate(-20000);
			return false;
		}
		requestImageStatus = 0;

		// Created tasks fill the slots in order. createImageRequest may return null, and
		// that entry is then skipped.
		var taskArray = new IteratorTasks.Task[imageDataList.Count];

		// These locals are captured by every OnComplete closure, so all tasks of one call share
		// them. index counts completions, retrievedCount counts textures handed on, and exception
		// holds the merged error code.
		int index = 0;
		int retrievedCount = 0;
		int exception = 0;
		int taskCount = 0;

		for(int i = 0; i < imageDataList.Count; i++)
		{
			var requestImageAct = createImageRequest(imageDataList[i], imageSizeType);
			if (requestImageAct == null) {
				continue;
			}
			// index records the position in imageDataList, not the task slot, so
			// imageDataList[requestImageAct.index] still finds the right entry when earlier
			// entries were skipped.
			requestImageAct.index = i;
		
			IteratorTasks.Task imageTask = new IteratorTasks.Task<WWW>(requestImageAct.WaitForNetworkConnection).OnComplete(t => {

		    	// The failure branch runs when the task ended with an error or when no texture
		    	// arrived.
		    	if ((requestImageAct != null && requestImageAct.imgTexture == null) || t.Error != null) {
					Debug.Log("requestImageData, could not find image [" + requestImageAct.imgName + "], will retry request.");
					
					if(t.Error != null) {
						requestImageStatus = ExceptionHandler(t.Error);
						exception = GetImageExceptionFromPrio(exception, requestImageStatus);

						// For an image name of ".png" or empty, a merged -1119 is turned into
						// -1120 before the checker sees it.
						if (requestImageAct.imgName == ".png" || requestImageAct.imgName == String.Empty) {
							if (exception == -1119) {
								exception = -1120;
							}
						}
					}
					// A texture can still be present here after an error. It is used only if
					// retryCount is under 2 and the merged code is 0 or -1121; otherwise the entry
					// is only logged.
					if(requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
		                if (exception == 0 || exception == -1121) {

							Debug.Log("requestImageData, could not find image [" + requestImageAct.imgName + "], error retry count: " + requestImageAct.retryCount);

							setImage(1, requestImageAct.imgTexture, imageDataList[requestImageAct.index], imageSizeType, recieveImage);
							if (requestImageAct.imgTexture != null) {
								retrievedCount ++;
							}
						} else {
							Debug.LogError("requestImageData, could not find image [" + requestImageAct.imgName + "] after retrying. Error retry count: " + requestImageAct.retryCount);
						}
					} else {
						Debug.LogError("requestImageData, could not find image [" + requestImageAct.imgName + "] after retrying. Error retry count: " + requestImageAct.retryCount);
					}
				} else {
					setImage(1, requestImageAct.imgTexture, imageDataList[requestImageAct.index], imageSizeType, recieveImage);
					if (requestImageAct.imgTexture != null) {
						retrievedCount ++;
					}
		    	}

				// taskCount is read when the closure runs, and the tasks start only after the
				// loop, so it holds the final number of tasks. For example, with 5 entries and one
				// null request it is 4, and the decision comes after the fourth completion.
				int resultFromCheckImageRecieveResult = checkImageRecieveResult(ref index, ref retrievedCount, taskCount, ref requestImageStatus, ref imageRequestDelegate, ref reqRetryCnt, exception, () => {
					// The checker increments reqRetryCnt through ref before calling this, and the
					// lambda reads the same captured variable. A first call with 0 therefore
					// reruns with 1, then 2, giving at most three passes.
					requestImageData(imageDataList, imageSizeType, createImageRequest, setImage, recieveImage, imageRequestDelegate, reqRetryCnt);
				});

				if (resultFromCheckImageRecieveResult != 0) { //エラーコードが帰ってきたとき
						
		            // For -1121 an OK dialog is shown, and then the caller is told status 2 as if
		            // the load had finished.
		            if (resultFromCheckImageRecieveResult == -1121) {

						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
							DialogManager.TYPE_OK,
							-1121,
							_result => {
								requestImageStatus = 2;
								imageRequestDelegate(requestImageStatus);
							});

					} else {

						if (resultFromCheckImageRecieveResult == -1119 || 
						    resultFromCheckImageRecieveResult == -1120) {
							// The image name sent is that of the task whose completion reached the
							// checker last, not necessarily the one that failed.
							EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, resultFromCheckImageRecieveResult.ToString() + "," + requestImageAct.imgName);
						}

						//「重要」Return/Retryを検討するDialog
						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
							DialogManager.TYPE_YESNO,
							resultFromCheckImageRecieveResult,
							_result => {
								// A dialog result of 0 moves to the FATAL scene. Any other result
								// reruns with reqRetryCnt, which the checker reset to 0, so
								// another three passes are allowed.
								if (_result == 0) {
									EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
								} else {
									requestImageData(imageDataList, imageSizeType, createImageRequest, setImage, recieveImage, imageRequestDelegate, reqRetryCnt);
								}
							});
					}
				}
			});
			
			taskArray[taskCount++] = imageTask;
		}

		// Trims the slots left empty by skipped entries. If every entry was skipped, nothing
		// starts, no delegate is called and the status stays 0.
		Array.Resize(ref taskArray, taskCount);
		if (taskArray.Length > 0) {
			requestImageStatus = 1;
			gameObject.StartCoroutine(IteratorTasks.Task.WhenAll(taskArray));
			return true;
		}
		return false;
    }

	/// <summary>
	/// Called once per completion. Only the call that brings index up to totalImgCount decides the
	/// outcome; all earlier calls return 0.
	/// </summary>
	public int checkImageRecieveResult(ref int index, ref int retrievedCount, int totalImgCount, ref int requestImageStatus, ref ImageRequestDelegate imageRequestDelegate, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry) {

	// This runs on every call, so the status becomes NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR while
	// completions are still arriving and the counts do not yet match.
	if (retrievedCount != totalImgCount) {
			requestImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}
		// Pre-increment: with a total of 3, the first two calls make index 1 and 2 and return 0,
		// and the third makes it 3 and decides.
		if (++index >= totalImgCount) {
			// A rerun happens on a missing texture or on any nonzero code, even when every texture
			// arrived.
			bool retryCondition = (retrievedCount != totalImgCount || exception != 0);
			if (retryCondition) {
            	Debug.Log("requestImageData*****************************************************************reqRetryCnt: " + reqRetryCnt);
				if (reqRetryCnt < 2) {
					reqRetryCnt = reqRetryCnt + 1;
					onRetry();
					return 0;
				} else {

					// The count is reset before an error code is returned, so a retry from the
					// dialog starts a fresh round of three passes.
					reqRetryCnt = 0;
					// -1114 is returned when the merged code is none of -1121, -1119, -1120 or the
					// timeout constant.
					int onCompleteState = -1114;
					if (exception == -1121) {
						return exception;
					}
					if (exception == -1119 || 
						exception == NETWORKREQUESTSTATUS_TIMEOUT || 
						exception == -1120) {
						onCompleteState = exception;
					}
		            return onCompleteState;
				}
			} else {
				// With every texture present and code 0, the delegate gets status 2 and the
				// returned 0 opens no dialog.
				requestImageStatus = 2;
				imageRequestDelegate(requestImageStatus);
			}
		}
		return 0;
	}

	/**
	 * Requests the images by path.
	 * @param	imagePathArray		the path of the images.
	 * @param   recievedtextures    use to return UnityEngine.Texture2D.
	 */
	public void requestImagesByPath(List<string> imagePathArray, RecievedAllTextures recievedAllTextures, int reqRetryCnt = 0) {
		requestImagesByPath(imagePathArray.ToArray(), recievedAllTextures, reqRetryCnt);
	}

	/// <summary>
	/// The condition argument is not passed on, and the retry count starts at its default of 0.
	/// </summary>
	public void requestImagesByPath(List<string> imagePathArray, RecievedAllTextures recievedAllTextures, REQUEST_CONNECTION_CONDITION condition) {
		requestImagesByPath(imagePathArray.ToArray(), recievedAllTextures);
	}

	/// <summary>
	/// Every path gets a task, and textures land in texture2DList at their path's position. The
	/// checker's total is the full path count, so each path must yield a texture for success.
	/// </summary>
	public void requestImagesByPath(string[] imagePathArray, RecievedAllTextures recievedAllTextures, int reqRetryCnt = 0) {

    	Debug.Log("Network Request : requestImagesByPath()");

		// An empty array reports -20000 with a null texture array and starts nothing.
		if (imagePathArray.Length <= 0) {
			requestImageStatus = 2;
			recievedAllTextures(-20000, null);
			return;
		}
		requestImageStatus = 0;

		int arrayLength = imagePathArray.Length;
		int retrievedCount = 0;
		int index = 0;
		int exception = 0;

		IteratorTasks.Task[] taskArray = new IteratorTasks.Task[arrayLength];
		UnityEngine.Texture2D[] texture2DList = new UnityEngine.Texture2D[arrayLength];

		for(int i = 0; i < imagePathArray.Length; i++)
		{
			RequestImageAction requestImageAct = new RequestImageAction();
			requestImageAct.setImagePath(imagePathArray[i]);
			requestImageAct.index = i;

			requestImageAct.request2Server();
		
			// The task is stored in a variable before OnComplete is attached, so the closure can
			// read imageTask.IsCanceled.
			IteratorTasks.Task imageTask = new IteratorTasks.Task<WWW>(requestImageAct.WaitForNetworkConnection);
			imageTask.OnComplete(t => {

		    	if ((requestImageAct != null && requestImageAct.imgTexture == null) || t.Error != null) {
					Debug.Log("requestImagesByPath, could not find image [" + requestImageAct.imgName + "], will retry request.");
					
					if(t.Error != null) {
						requestImageStatus = ExceptionHandler(t.Error);
						Debug.Log("prev exception: " + exception + ", next exception: " + requestImageStatus);
						exception = GetImageExceptionFromPrio(exception, requestImageStatus);
						if (requestImageAct.imgName == ".png" || requestImageAct.imgName == String.Empty) {
							if (exception == -1119) {
								exception = -1120;
							}
						}
					}
					if(requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
						Debug.Log("requestImagesByPath, could not find image [" + requestImageAct.imgName + "], index: " + index + ", error retry count: " + requestImageAct.retryCount);
						texture2DList[requestImageAct.index] = requestImageAct.imgTexture;
						if (requestImageAct.imgTexture != null) {
							retrievedCount ++;
						}
					} else if (imageTask.IsCanceled) {
						Debug.Log("requestImagesByPath is Canceled.");
					} else {
						Debug.LogError("requestImagesByPath, cound not find image [" + requestImageAct.imgName + "] after retrying. index: " + index + ", retrievedCount: " + retrievedCount);
						// The dummy texture fills the slot but retrievedCount is not raised, so
						// the checker still sees a shortfall and reruns or reports an error.
						texture2DList[requestImageAct.index] = RequestImageAction.getDummyTexture();
		            }

				} else {
					texture2DList[requestImageAct.index] = requestImageAct.imgTexture;
					if (requestImageAct.imgTexture != null) {
						retrievedCount ++;
					}
		    	}

				// The same texture2DList is handed to recievedAllTextures on success, and to the
				// -1121 dialog callback below.
				int resultFromCheckAndResult = checkAndResult(ref index, ref retrievedCount, imagePathArray.Length, ref requestImageStatus, ref texture2DList, ref recievedAllTextures, ref reqRetryCnt, exception, () => {
					requestImagesByPath(imagePathArray, recievedAllTextures, reqRetryCnt);
				});

				if (resultFromCheckAndResult != 0) { //エラーコードが帰ってきたとき
		            if (resultFromCheckAndResult == -1121) {

						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
							DialogManager.TYPE_OK,
							resultFromCheckAndResult,
							_result => {
								// After the OK dialog the caller gets status 2 with whatever
								// textures and dummies the array holds.
								requestImageStatus = 2;
								recievedAllTextures(requestImageStatus, texture2DList);
							});
					} else {

						if (resultFromCheckAndResult == -1119 || 
							resultFromCheckAndResult == -1120) { //cache問題が発生
							EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, resultFromCheckAndResult.ToString() + "," + requestImageAct.imgName);
						}

						//「重要」Return/Retryを検討するDialog
						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
							DialogManager.TYPE_YESNO,
							resultFromCheckAndResult,
							_result => {
								if (_result == 0) {
									EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
								} else {
									// A retry builds new arrays and tasks from the same paths,
									// with reqRetryCnt as reset by checkAndResult.
									requestImagesByPath(imagePathArray, recievedAllTextures, reqRetryCnt);
								}
							});
						}
					}
			});

			taskArray[i] = imageTask;
		}
		
		if (taskArray.Length > 0) {
			requestImageStatus = 1;
			gameObject.StartCoroutine(IteratorTasks.Task.WhenAll(taskArray));
		}
	}


	/**
	 * Requests the cache images by path.
	 * @param	imagePathArray		the path of the images.
	 * @param  	onFinished			on finished method.
	 */
	public void requestCacheImagesByPath(string[] imagePathArray, ImageCacheFinished onFinished, int reqRetryCnt = 0) {

		Debug.Log("Network Request : requestCacheImagesByPath()");

		if (imagePathArray.Length <= 0) {
			requestImageStatus = 2;
			onFinished(0);
			return;
		}
		requestImageStatus = 0;

		int retrievedCount = 0;
		int index = 0;
		int exception = 0;

		List<IteratorTasks.Task> taskList = new List<IteratorTasks.Task>();
		
		List<string> requestImagePathList = new List<string>();
		for(int i = 0; i < imagePathArray.Length; i++)
		{
			RequestCacheImageAction requestImageAct = new RequestCacheImageAction();
			string path = imagePathArray[i];
			requestImageAct.setImagePath(path);
			requestImageAct.index = i;

			requestImageAct.request2Server();

			if (requestImageAct.isFinished) {
				continue;
			}
			
			// requestImagePathList holds only the paths that got a task, and its Count is the
			// checker's total.
			requestImagePathList.Add(path);

			IteratorTasks.Task imageTask = new IteratorTasks.Task<WWW>(requestImageAct.WaitForNetworkConnection);
			imageTask.OnComplete(t => {

				if ((requestImageAct != null && requestImageAct.imgTexture == null) || t.Error != null) {
					Debug.Log("requestCacheImagesByPath, could not find image [" + requestImageAct.imgName + "], will retry request.");
					
					if(t.Error != null) {
						requestImageStatus = ExceptionHandler(t.Error);
						Debug.Log("prev exception: " + exception + ", next exception: " + requestImageStatus);
						exception = GetImageExceptionFromPrio(exception, requestImageStatus);
						if (requestImageAct.imgName == ".png" || requestImageAct.imgName == String.Empty) {
							if (exception == -1119) {
								exception = -1120;
							}
						}
					}
					
					// A failed entry with retryCount under 2 is counted as retrieved without any
					// texture check, so it alone does not cause a rerun; only a nonzero code does.
					if(requestImageAct.retryCount < 2) {
						Debug.Log("requestImagesByPath, could not find image [" + requestImageAct.imgName + "], index: " + index + ", error retry count: " + requestImageAct.retryCount);
						retrievedCount++;
					} else if (imageTask.IsCanceled) {
						Debug.Log("requestImagesByPath is Canceled.");
					} else {
						Debug.LogError("requestImagesByPath, cound not find image [" + requestImageAct.imgName + "] after retrying. index: " + index + ", retrievedCount: " + retrievedCount);
					}
					
				} else {
					retrievedCount ++;
				}

				// requestImagePathList.Count is read after the loop has finished, so it equals the
				// number of started tasks.
				int errorCode = checkAndResultCache(ref index, ref retrievedCount, requestImagePathList.Count, ref requestImageStatus, ref onFinished, ref reqRetryCnt, exception, () => {
					requestCacheImagesByPath(imagePathArray, onFinished, reqRetryCnt);
				});

				if (errorCode != 0) { //エラーコードが帰ってきたとき
					if (errorCode == -1121) {

						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
							DialogManager.TYPE_OK,
							errorCode,
							_result => {
							requestImageStatus = 2;
							// After the OK dialog, onFinished receives the code -1121 itself, not
							// status 2 as the other loaders report.
							onFinished(errorCode);
						});
						
					} else {
						
						if (errorCode == -1119 || 
							errorCode == -1120) {
							EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.IMAGE_ERROR, errorCode.ToString() + "," + requestImageAct.imgName);
						}
						
						//「重要」Return/Retryを検討するDialog
						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
							DialogManager.TYPE_YESNO,
							errorCode,
							_result => {
								if (_result == 0) {
									EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
								} else {
									requestCacheImagesByPath(imagePathArray, onFinished, reqRetryCnt);
								}
							});
						}
					}
			});
			taskList.Add(imageTask);
		}
		
		if (taskList.Count > 0) {
			requestImageStatus = 1;
			gameObject.StartCoroutine(IteratorTasks.Task.WhenAll(taskList.ToArray()));
		} else { //<-キャッシュがすでにあった場合
			// When every path was skipped, onFinished(2) is called at once and requestImageStatus
			// stays 0.
			onFinished(2);
		}
	}

	/// <summary>
	/// The condition argument is ignored, and the retry count starts at 0.
	/// </summary>
	public void requestCacheImagesByPath(string[] imagePathArray, ImageCacheFinished onFinished, REQUEST_CONNECTION_CONDITION condition) {
		requestCacheImagesByPath(imagePathArray, onFinished);
	}

	/// <summary>
	/// The first nonzero code is kept, except that -1121 yields to any later nonzero code. For
	/// example, (0, -1119) gives -1119, (-1121, -1120) gives -1120, and (-1119, -1121) keeps -1119.
	/// </summary>
	private int GetImageExceptionFromPrio(int prev, int next) {
		if (prev == 0) {
			return next;
		}
		if (prev == -1121 && next != 0) {
			return next;
		}
		return prev;
	}

	/// <summary>
	/// State lives in member fields, so a new call clears the lists of any earlier run. Tasks are
	/// only built here; bootLoadImageTask runs them one after another. m_imageRetryCount counts
	/// down from reqRetryCnt, unlike the other loaders, which count up.
	/// </summary>
	public void requestImagesByPathSuccessively(string[] imagePathArray, RecievedAllTextures recievedAllTextures, Action<int, UnityEngine.Texture2D> recieveSingle, int reqRetryCnt = 0) {
		Debug.Log("Network Request : requestImagesByPathSuccessively()");
		
		if(imagePathArray.Length <= 0) {
			requestImageStatus = 2;
			recievedAllTextures(-20000, null);
			return;
		}
		requestImageStatus = 0;
		
		int arrayLength = imagePathArray.Length;
		m_isImageCacheError = false;
		m_imageRetryCount = reqRetryCnt;
		m_imageTable = new UnityEngine.Texture2D[arrayLength];
		m_imageReqList.Clear();
		m_imageTaskList.Clear();
		m_imageFailTaskList.Clear();
		m_receiveTextureAction = recievedAllTextures;
		m_receiveSingleAction = recieveSingle;

		for(int i = 0; i < imagePathArray.Length; i++)
		{
			RequestImageAction requestImageAct = new RequestImageAction();
			requestImageAct.setImagePath(imagePathArray[i]);
			requestImageAct.index = i;
			
			requestImageAct.request2Server();
			
			IteratorTasks.Task imageTask = new IteratorTasks.Task<WWW>(requestImageAct.WaitForNetworkConnection);
			imageTask.Cancellation = new IteratorTasks.CancellationTokenSource();
			
			m_imageReqList.Add(requestImageAct);
			m_imageTaskList.Add(imageTask);
			
			imageTask.OnComplete(t => {
				
				if ((requestImageAct != null && requestImageAct.imgTexture == null) || t.Error != null) {
					Debug.Log("requestImagesByPath, could not find image [" + requestImageAct.imgName + "], will retry request.");
					
					if(t.Error != null) {
						requestImageStatus = ExceptionHandler(t.Error);
						// The flag makes loadImageRoutine show the OK dialog for -1121 once
						// nothing is left to retry.
						if (requestImageStatus == -1121) {
							m_isImageCacheError = true;
						}
					}
					// A texture recovered after an error is stored and announced through
					// m_receiveSingleAction, the same as a clean result.
					if(requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
						m_imageTable[requestImageAct.index] = requestImageAct.imgTexture;
						if (requestImageAct.imgTexture != null && m_receiveSingleAction != null) {
							m_receiveSingleAction(requestImageAct.index, requestImageAct.imgTexture);
						}
					} else {
				        // The same task object is queued, and retryLoadImage runs it again.
				        m_imageFailTaskList.Add(imageTask);
		            }
				} else {
					m_imageTable[requestImageAct.index] = requestImageAct.imgTexture;
					if (requestImageAct.imgTexture != null && m_receiveSingleAction != null) {
						m_receiveSingleAction(requestImageAct.index, requestImageAct.imgTexture);
					}
				}
			});
		}
		
		if(m_imageTaskList.Count > 0) {
			requestImageStatus = 1;
			bootLoadImageTask();
		}
	}
	
	/// <summary>
	/// Clearing m_isImageLoadCancel here means cancelImageByPathSuccessively affects only the
	/// routine already running; a retry started afterwards clears it again.
	/// </summary>
	void bootLoadImageTask() {
		m_isImageLoadCancel = false;
		IteratorTasks.Task task = new IteratorTasks.Task(loadImageRoutine);
		gameObject.StartCoroutine(task);
	}
	
	/// <summary>
	/// Snapshots the lists so that retryLoadImage can refill m_imageTaskList safely. A fresh GUID
	/// becomes currentImageRoutineGUID, so cancelCurrentlyImageByPathSuccessively targets only the
	/// newest routine.
	/// </summary>
	IEnumerator loadImageRoutine() {
		IteratorTasks.Task[] tArray = m_imageTaskList.ToArray();
		RequestImageAction[] iArray = m_imageReqList.ToArray();
		
		string guid = System.Guid.NewGuid().ToString();
		currentImageRoutineGUID = guid;
		
		foreach(IteratorTasks.Task task in tArray) {
			
			gameObject.StartCoroutine(task);
			
			// Each task runs to the end before the next starts, checked every 0.02 seconds.
			while(!task.IsDone) {
				yield return new WaitForSeconds(0.02f);
			}
			// Cancellation is checked only between tasks, so the task in progress still finishes
			// first.
			if (m_isImageLoadCancel || cancelRequestGUIDs.Contains(guid)) {
				break;
			}
		}
		
		//既にイメージ処理が終わっていたとしてもワールド遷移したときはイメージを再取得する必要があるためm_isImageLoadCancel
		if (m_isImageLoadCancel || cancelRequestGUIDs.Contains(guid)) {
			// cancelConnection is called on every action in the snapshot, including those that
			// already finished.
			foreach(RequestImageAction act in iArray) {
				act.cancelConnection();
			}
		}
		
		//リトライ
		if(m_imageFailTaskList.Count > 0 && !m_isImageLoadCancel && !cancelRequestGUIDs.Contains(guid)) {
			// While retries from the caller's count remain, failed tasks run again with no dialog.
			// Otherwise the user chooses between return and retry.
			if(m_imageRetryCount > 0) {
				// For example, a caller passing 2 gets two silent reruns of the failed tasks
				// before the -1118 dialog appears.
				m_imageRetryCount--;
				retryLoadImage();
			} else {
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
					DialogManager.TYPE_YESNO,
					-1118,
					_result => {
						if (_result == 0) {
							EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
						} else {
							// Retrying from the dialog leaves m_imageRetryCount at 0, so each
							// later failure asks the user again.
							retryLoadImage();
						}
					});
			}
		} else if(m_isImageCacheError) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_OK,
				-1121,
				_result => {
					requestImageStatus = 2;
					m_receiveTextureAction(requestImageStatus, m_imageTable);
				});
		} else {
			// A cancelled run also ends here or in the branch above, so the caller still receives
			// status 2 with a partly filled m_imageTable.
			requestImageStatus = 2;
			m_receiveTextureAction(requestImageStatus, m_imageTable);
		}
		
		// The GUID is removed once its routine ends, so the set only holds the cancel requests
		// still pending.
		if (cancelRequestGUIDs.Contains(guid)) {
			cancelRequestGUIDs.Remove(guid);
		}
	}
	
	/// <summary>
	/// The failed tasks become the next run's list, and the fail list is emptied so that it
	/// collects only new failures. m_imageReqList is left unchanged, so a later cancel still
	/// reaches all original actions.
	/// </summary>
	void retryLoadImage() {
		
		m_imageTaskList.Clear();

		foreach(IteratorTasks.Task task in m_imageFailTaskList) {
			m_imageTaskList.Add(task);
		}
		m_imageFailTaskList.Clear();

		bootLoadImageTask();
	   	
	}
	
	public void cancelImageByPathSuccessively()
	{
		m_isImageLoadCancel = true;
	}

	/// <summary>
	/// Only the routine whose GUID was current when this is called stops; a routine started
	/// afterwards gets a new GUID.
	/// </summary>
	public void cancelCurrentlyImageByPathSuccessively()
	{
		cancelRequestGUIDs.Add(currentImageRoutineGUID);
	}

	/// <summary>
	/// Works the same as checkImageRecieveResult, but the default error is -1115 and success passes
	/// the texture array. For example, with 2 paths, 1 texture and reqRetryCnt 2, the second call
	/// resets the count and returns -1115 unless the merged code is -1121, -1119, -1120 or the
	/// timeout constant.
	/// </summary>
	public int checkAndResult(ref int index, ref int retrievedCount, int imagePathArrayLength, ref int requestImageStatus, ref UnityEngine.Texture2D[] texture2DList, ref RecievedAllTextures recievedAllTextures, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry) {
		if (retrievedCount != imagePathArrayLength) {
			requestImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}
		if (++index >= imagePathArrayLength) {
			bool retryCondition = (retrievedCount != imagePathArrayLength || exception != 0);
			if (retryCondition) {
				Debug.Log("requestImagesByPath*****************************************************************reqRetryCnt: " + reqRetryCnt);
				if (reqRetryCnt < 2) {

					reqRetryCnt = reqRetryCnt + 1;
					onRetry();
					return 0;
				} else {
					reqRetryCnt = 0;
					if (exception == -1121) {
						return -1121;
					}
					int onCompleteState = -1115;
					if (exception == -1119 || 
						exception == NETWORKREQUESTSTATUS_TIMEOUT || 
						exception == -1120) {
						onCompleteState = exception;
					}
					return onCompleteState;
				}
			} else {
				requestImageStatus = 2;
				recievedAllTextures(requestImageStatus, texture2DList);
			}
		}
		return 0;
	}

	/// <summary>
	/// Works the same as checkAndResult, but success ends with onFinished(2) and no textures.
	/// </summary>
	public int checkAndResultCache(ref int index, ref int retrievedCount, int imagePathArrayLength, ref int requestImageStatus, ref ImageCacheFinished onFinished, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry) {
		if (retrievedCount != imagePathArrayLength) {
			requestImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}
		if (++index >= imagePathArrayLength) {
			bool retryCondition = (retrievedCount != imagePathArrayLength || exception != 0);
			if (retryCondition) {
				Debug.Log("requestCacheImagesByPath*****************************************************************reqRetryCnt: " + reqRetryCnt);
				if (reqRetryCnt < 2) {
					reqRetryCnt = reqRetryCnt + 1;
					onRetry();
					return 0;
				} else {
					reqRetryCnt = 0;
					if (exception == -1121) {
						return -1121;
					}
					int onCompleteState = -1115;
					if (exception == -1119 || 
						exception == NETWORKREQUESTSTATUS_TIMEOUT || 
						exception == -1120) {
						onCompleteState = exception;
					}
					return onCompleteState;
				}
			} else {
				requestImageStatus = 2;
				onFinished(requestImageStatus);
			}
		}
		return 0;
	}

}

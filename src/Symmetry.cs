/*
 * Runs a mirror-memory game on a 5 by 5 grid: one random cell per row is shown as a marker for a
 * few seconds, then the player rebuilds the pattern with its rows reversed by toggling boxes on a
 * second grid. Update steps through a state machine, with coroutines ending the viewing phase and
 * counting down to the reveal and the verdict, while box callbacks drive the move from Place to
 * Check. SetUpLevelData stores the chosen cells and their flipped copy as both a bool array and a
 * string, and BuildListForComparison writes the player's boxes in the same string format for
 * CheckCorrect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Symmetry : Game
{
    private enum State { Start, Countdown, CountdownComplete, AnimateIn, View, AnimateOut, Flip, ZoomIn, PrepPlace, Place, Check, End };

    public GameObject markerPrefab;
    public GameObject boxPrefab;
    public Texture flippedFloorTexture;
    public Texture floorAnimationTexture;

    public int markerCount;

    private int gridWidth = 5;
    private int timeAllowed;

    private int totalGridCells;
    private Vector2 cellSize;
    private Vector2 gridCentre = new Vector2(0, 1.05f);
    /// <summary>
    /// Half-size of each grid in world units; with gridWidth 5 each cell is 1.4 / 5 = 0.28 across.
    /// </summary>
    private Vector2 gridExtent = new Vector2(0.7f, 0.7f);

    private int totalBoxesPlaced;
    /// <summary>
    /// Count of distinct cells chosen in SetUpLevelData; placement is judged once exactly this many
    /// boxes are on.
    /// </summary>
    private int boxesToPlace;
    private int squaresPerRow;

    private FloorController floorController;

    private List<MarkerController> allMarkers = new List<MarkerController>();
    private List<SymmetryBox> allBoxes = new List<SymmetryBox>();

    private State state;

    private bool[] squareList;
    private bool[] flippedSquareList;

    private string placedSquareListSring;
    private string flippedSquareListSring;

    /// <summary>
    /// Field of view the camera rests at; the flip zooms out to 50 + 20 = 70 and back.
    /// </summary>
    private float cameraZoomStart = 50.0f;
    private float cameraZoomDif = 20.0f;
    private float cameraZoomStartTime;

    // Use this for initialization
	void Start () 
    {
        gameName = GameInfo.GameId.Symmetry;
		
        // Assign master
        if (master != null)
        {
            master.InitialiseGame();
        }

        // doUpdate stays false until the markers animate in.
        doUpdate = false;

        InitialiseGame();
        state = State.Start;
	}
	
	// Update is called once per frame
	void Update () 
    {
        switch (state)
        {
            // Without a master there is no countdown, so the game goes straight to
            // CountdownComplete on the next frame.
            case State.Start:
                if (master != null)
                {
                    master.ShowCountdown(this.gameObject);
                    state = State.Countdown;
                }
                else
                {
                    state = State.CountdownComplete;
                }
                break;

            case State.Countdown:
                break;

            case State.CountdownComplete:
                PlayBed(sfx[0]);
                PlaceMarkers(false);
                state = State.AnimateIn;
                break;

            // Markers stay up for timeAllowed seconds, are played out, and one second later are
            // destroyed as the state moves to AnimateOut.
            case State.AnimateIn:
                ShowMarkers();
                doUpdate = true;
                StartGameTimer();
                StartCoroutine("crHideMarkersAfterDelay", timeAllowed);
                StartCoroutine("crKillMarkersAfterDelay", timeAllowed + 1);
                state = State.View;
                break;

            case State.View:
                break;

            case State.AnimateOut:
                StartCameraZoom();
                state = State.Flip;
                break;

            case State.Flip:

               // Field of view rises linearly from 50 to 70 over 0.5 s, e.g. 0.25 s in gives 60.
               // Once it reaches 70, the player turns 180 degrees around y and moves to a fixed
               // spot over 1.5 s, the floor animation starts, and the zoom clock restarts for
               // ZoomIn.
               float zoomElapsedTime = Time.time - cameraZoomStartTime;
               float zoomProgress = zoomElapsedTime / 0.5f;
               float newZoom = cameraZoomStart + (cameraZoomDif * zoomProgress);
                Camera.mainCamera.fieldOfView = newZoom;

                if (newZoom >= cameraZoomStart + cameraZoomDif)
                {
                    iTween.rotateTo(player, 1.5f, 0, new Vector3(0, 180, 0), iTween.EasingType.easeInOutSine);
                    iTween.moveTo(player, 1.5f, 0, new Vector3(0f, 1.68f, -0.3f), iTween.EasingType.easeInOutSine);
				
                    StartCoroutine(crFlipFloor(1f));
                    StartCameraZoom();

                    state = State.ZoomIn;
                }
                break;

            case State.ZoomIn:
                // Holds the wide view for one second after the flip began, then narrows from 70 to
                // 50 over 0.5 s, snapping to exactly 50 before placement starts.
                if (Time.time > cameraZoomStartTime + 1)
                {
                    zoomElapsedTime = Time.time - (cameraZoomStartTime + 1);
                    zoomProgress = zoomElapsedTime / 0.5f;
                    newZoom = cameraZoomStart + (cameraZoomDif) - (cameraZoomDif * zoomProgress);
                    Camera.mainCamera.fieldOfView = newZoom;

                    if (newZoom <= cameraZoomStart)
                    {
                        Camera.mainCamera.fieldOfView = cameraZoomStart;
                        state = State.PrepPlace;
                    }
                }
                break;

            case State.PrepPlace:
                PlaceBoxes();
                state = State.Place;
                break;

            case State.Place:
                break;

            // Setting End first makes this run once; the earlier markers are replaced by the
            // correct answer on the flipped grid and shown for 2 s before CheckCorrect.
            case State.Check:
                state = State.End;
                BuildListForComparison();
                KillOldMarkers();
                PlaceMarkers(true);
                PlayHit(sfx[4]);
                ShowMarkers();
                StartCoroutine(crCountDownToCheck(2));
                break;

            case State.End:
                break;

        }
	}

    public void InitialiseGame()
    {
        Camera.mainCamera.fieldOfView = cameraZoomStart;

        switch (level)
        {
            case 1:
                timeAllowed = 8; // how long the markers are shown for
                squaresPerRow = 1;
                break;

            case 2:
                timeAllowed = 7;
                squaresPerRow = 1;
                break;

            case 3:
                timeAllowed = 6;
                squaresPerRow = 1;
                break;
        }

        // Cells are indexed row-major: index i sits at row i / 5, column i % 5.
        totalGridCells = gridWidth * gridWidth;
        SetUpLevelData();
    }

    public void CountdownComplete()
    {
        state = State.CountdownComplete;
    }

    /// <summary>
    /// Creates the Markers
    /// </summary>
    private void PlaceMarkers(bool flipped)
    {
        // Cells are 1.4 / 5 = 0.28 wide, and centreVar is the centre of cell 0: (-0.7 + 0.14, -0.7
        // + 0.14 + 1.05) = (-0.56, 0.49). Cell 7, row 1 column 2, thus lands at x 0, z 0.77.
        cellSize = (gridExtent * 2) / (float)gridWidth;

        bool[] list;
        Vector2 centreVar = new Vector2(-gridExtent.x, -gridExtent.y) + (cellSize / 2) + gridCentre;

        if (!flipped)
            list = squareList;
        else
        {
            // The flipped grid is centred at (0, -1.05), so its rows run from z -1.61 to -0.49;
            // since flippedSquareList also reverses row order, pattern row r lands at the negated
            // z of where it was first shown, with x unchanged.
            list = flippedSquareList;
            Vector2 flippedCentre = Vector2.Scale(gridCentre, new Vector2(0, -1));
            centreVar = new Vector2(-gridExtent.x, -gridExtent.y) + (cellSize / 2) + flippedCentre;
        }

        for (int i = 0; i < totalGridCells; i ++)
        {
            if (list[i] == true)
            {
                int row = i / gridWidth;
                int column = i - (row * gridWidth);

                float xPos = (float)(column * cellSize.x) + centreVar.x;
                float zPos = (float)(row * cellSize.y) + centreVar.y;

                Vector3 newPos = new Vector3(xPos, 0.612f, zPos);

                GameObject newMarker = (GameObject)Instantiate(markerPrefab, newPos, Quaternion.identity);
                newMarker.transform.localScale = new Vector3(0.86f, 1, 0.86f);

                MarkerController controller = (MarkerController)newMarker.GetComponent("MarkerController");
                allMarkers.Add(controller);
            }
        }
    }

    private void KillOldMarkers()
    {
        foreach (MarkerController controller in allMarkers)
        {
            Destroy(controller.gameObject);
        }

        allMarkers.Clear();
    }

    private IEnumerator crHideMarkersAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        HideMarkers();
    }

    private IEnumerator crKillMarkersAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        KillOldMarkers();
        state = State.AnimateOut;
    }

    /// <summary>
    /// Switches the floor to a one-shot animation in mode 1 with mode 0's light colour, then after
    /// delay restores the usual change interval and returns to mode 0 showing the flipped floor
    /// texture.
    /// </summary>
    private IEnumerator crFlipFloor(float delay)
    {
        floorController = (FloorController)FindObjectOfType(typeof(FloorController));
        
        floorController.modes[1] = floorAnimationTexture;
        floorController.cells[1] = 5;
        floorController.frames[1] = 13;
        floorController.lightColours[1] = floorController.lightColours[0];
        floorController.changeInterval = 0.06;
        floorController.switchMode(1);
        floorController.playOnce = true;
        yield return new WaitForSeconds(delay);
        floorController.ResetChangeInterval();
        floorController.gameFloor = flippedFloorTexture;
        floorController.switchMode(0);
    }

    private void ShowMarkers()
    {
        foreach (MarkerController controller in allMarkers)
        {
            controller.PlayIn();
        }
    }

    private void HideMarkers()
    {
        PlayHit(sfx[1]);
        foreach (MarkerController controller in allMarkers)
        {
            controller.PlayOut();
        }
        PlayHit(sfx[5]);
    }

    private void PlaceBoxes()
    {
        // Boxes fill every cell of the flipped grid in index order, so allBoxes[i] lines up with
        // flippedSquareList[i].
        cellSize = (gridExtent * 2) / (float)gridWidth;
        Vector2 flippedCentre = Vector2.Scale(gridCentre, new Vector2(0, -1));
        Vector2 centreVar = new Vector2(-gridExtent.x, -gridExtent.y) + (cellSize / 2) + flippedCentre;

        float boxHeightOffset = 0.1f;
        // Each box is 0.28 - 0.1 = 0.18 across and raised by half that, 0.09, so its base sits at
        // 0.612, the marker height.
        float height = 0.612f + ((cellSize.x - boxHeightOffset) / 2);

        Vector3 boxScale = new Vector3(cellSize.x - boxHeightOffset, cellSize.x - boxHeightOffset, cellSize.y - boxHeightOffset);

        for (int i = 0; i < totalGridCells; i++)
        {
            int row = i / gridWidth;
            int column = i - (row * gridWidth);

            float xPos = (float)(column * cellSize.x) + centreVar.x;
            float zPos = (float)(row * cellSize.y) + centreVar.y;

            Vector3 newPos = new Vector3(xPos, height, zPos);

            GameObject newBox = (GameObject)Instantiate(boxPrefab, newPos, Quaternion.identity);
            newBox.transform.localScale = boxScale;

            SymmetryBox controller = (SymmetryBox)newBox.GetComponent("SymmetryBox");
            allBoxes.Add(controller);
            // Each box reports changes back by calling these two methods by name.
            controller.BackLink(this, new string[] { "TouchedBox", "UnTouchedBox" });
            controller.messagesActive = true;
        }
    }

    public void TouchedBox()
    {

    }

    /// <summary>
    /// boxOn picks the sound for switching a box on or off; the total is then recounted from every
    /// box rather than adjusted by one.
    /// </summary>
    public void UnTouchedBox(bool boxOn)
    {
        if (boxOn)
            PlayHit(sfx[2]);
        else
            PlayHit(sfx[3]);

        CheckNumberOfBoxesPlaced();
    }

    private void CheckNumberOfBoxesPlaced()
    {
        totalBoxesPlaced = 0;

        foreach (SymmetryBox controller in allBoxes)
        {
            if (controller.boxOn)
                totalBoxesPlaced ++;
        }

        // At the target count, boxes still off are locked so no more can be added, while lit ones
        // can still be switched off; any other count unlocks them all.
        if (totalBoxesPlaced == boxesToPlace)
        {
            DisableNewBoxes();
            StartCoroutine(crCountDownToReveal(2.5f));
        }
        else
        {
            EnableBoxes();
        }
    }

    private void DisableNewBoxes()
    {
        foreach (SymmetryBox controller in allBoxes)
        {
            if (controller.boxOn == false)
                controller.canInteract = false;
        }
    }

    private void DisableBoxes()
    {
        foreach (SymmetryBox controller in allBoxes)
        {
            controller.canInteract = false;
        }
    }

    private void EnableBoxes()
    {
        foreach (SymmetryBox controller in allBoxes)
        {
            controller.canInteract = true;
        }
    }

    private IEnumerator crCountDownToReveal(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Re-checked after the wait: switching a box off during the 2.5 s cancels this reveal, and
        // reaching the count again starts a new countdown. Only the first countdown to find state
        // Place moves on, since it sets Check.
        if (totalBoxesPlaced == boxesToPlace && state == State.Place)
        {
            DisableBoxes();
            state = State.Check;
        }
    }

    private IEnumerator crCountDownToCheck(float delay)
    {
        yield return new WaitForSeconds(delay);

        CheckCorrect();
    }

    private void StartCameraZoom()
    {
        cameraZoomStartTime = Time.time;
    }

    private void BuildListForComparison()
    {
        // Uses the same layout as flippedSquareListSring: one digit per box in index order and a
        // newline after every 5, e.g. 00100 followed by a newline for a lit middle cell in row 0.
        placedSquareListSring = string.Empty;

        int injectWidthPos = 0;
        foreach (SymmetryBox controller in allBoxes)
        {
            if (controller.boxOn)
                placedSquareListSring += "1";
            else
                placedSquareListSring += "0";

            injectWidthPos ++;

            if (injectWidthPos == gridWidth)
            {
                placedSquareListSring += "\n";
                injectWidthPos = 0;
            }
        }
    }

    private void CheckCorrect()
    {
        // Whole-string equality, so every cell must match; there is no partial credit and accuracy
        // is only set on success.
        if (flippedSquareListSring.Equals(placedSquareListSring))
        {
            GameSuccess();
        }else{
            GameFail();
        }
    }

    /// <summary>
    /// Passing true hides every marker and false shows them.
    /// </summary>
    private void DisableMarkers(bool state)
    {
        foreach (MarkerController controller in allMarkers)
        {
            controller.renderer.enabled = !state;
        }
    }

    private void GameSuccess()
    {
        doUpdate = false;
        DisableMarkers(true);
        SetAccuracy(100);
        EndGame(true, 0);
    }

    private void GameFail()
    {
        doUpdate = false;
        DisableMarkers(true);
        EndGame(false, 0);
    }

    /// <summary>
    /// Chooses 'random' squares.
    /// </summary>
    private void SetUpLevelData()
    {
        squareList = new bool[totalGridCells];
        flippedSquareList = new bool[totalGridCells];

        for (int i = 0; i < gridWidth; i++)
        {
            for (int j = 0; j < squaresPerRow; j++)
            {
                // Integer Random.Range(0, 5) gives a column from 0 to 4. A cell counts toward
                // boxesToPlace only the first time it is picked, so a repeat pick in a row does
                // not raise the target; with squaresPerRow 1 on every level each row gets one cell
                // and boxesToPlace is 5.
                int ranNum = Mathf.FloorToInt(Random.Range(0, gridWidth));
                if (squareList[ranNum + (i * gridWidth)] == false)
                    boxesToPlace ++;
                squareList[ranNum + (i * gridWidth)] = true;
            }
        }

        string[] squareListSringArray = new string[gridWidth];
        bool[,] array = new bool[gridWidth, gridWidth];
        int injectWidthPos = 0;
        int injectHeightPos = 0;

        // Splits the row-major list into one newline-terminated string per row and a 2D array
        // indexed by row, then column.
        foreach (bool square in squareList)
        {

            if (square)
                squareListSringArray[injectHeightPos] += "1";
            else
                squareListSringArray[injectHeightPos] += "0";

            array[injectHeightPos, injectWidthPos] = square;

            injectWidthPos++;

            if (injectWidthPos == gridWidth)
            {
                squareListSringArray[injectHeightPos] += "\n";
                injectWidthPos = 0;
                injectHeightPos++;
            }
        }

        flippedSquareListSring = string.Empty;
        injectWidthPos = 0;

        // Rows are read last to first, so flippedSquareListSring and flippedSquareList both hold
        // the pattern with row order reversed and columns unchanged; a pattern whose row 0 is
        // 10000 ends with 10000 as its last row.
        for (int i = gridWidth - 1; i >= 0; i--)
        {
            flippedSquareListSring += squareListSringArray[i];

            for (int j = 0; j < gridWidth; j++)
            {
                flippedSquareList[injectWidthPos] = array[i, j];
                injectWidthPos++;
            }
        }
    }
}

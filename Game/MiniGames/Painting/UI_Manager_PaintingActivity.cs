/*
 * Exposes the painting screen's NGUI objects to the Unity inspector and receives its button
 * callbacks. Every reference is a public field assigned in the scene; nothing here looks objects
 * up or creates them. Of the handlers, only BTN_colorPicker_Clicked changes any state, by flipping
 * the active flag of colorPickerContainer. No member here holds a PaintingCanvas, so strokes, undo
 * and redo do not pass through this class; PaintingCanvas drives them from its own Update.
 */
using UnityEngine;
using MiniGames.Painting;
using UnityEngine.SceneManagement;

namespace MiniGames.Painting
{
    /// <summary>
    /// Holds inspector references to the painting screen's tool buttons, highlight objects and
    /// popups; most handlers here have empty bodies.
    /// </summary>
    public class UI_Manager_PaintingActivity : MonoBehaviour
    {
        /// <summary>
        /// colorPickerContainer is the only color picker object that code here touches.
        /// BTN_colorPicker_Clicked reads its activeSelf, so a scene that leaves it unassigned
        /// throws when that button is pressed; the three color wheel fields are never read.
        /// </summary>
        [Header("Color Picker")]
        public GameObject colorPickerContainer;
        public GameObject colorPicker_colorWheel01;
        public GameObject colorPicker_colorWheel02;
        public GameObject colorPicker_colorWheel03;
       

        /// <summary>
        /// Space(16) only inserts a 16-pixel gap in the inspector and has no effect at runtime.
        /// </summary>
        [Space(16)]
        public GameObject col_colorWheelButton;
        public GameObject col_colorWheelDraggable;
        /// <summary>
        /// There are eight palette slots, matching the eight hi_activePalette and btn_activePalette
        /// fields below; keep the three groups the same size when adding a slot.
        /// </summary>
        public GameObject col_activePalette01;
        public GameObject col_activePalette02;
        public GameObject col_activePalette03;
        public GameObject col_activePalette04;
        public GameObject col_activePalette05;
        public GameObject col_activePalette06;
        public GameObject col_activePalette07;
        public GameObject col_activePalette08;
        //Brush tool current.
        public GameObject col_brushToolCurrent_brush;
        public GameObject col_brushToolCurrent_paint;
        public GameObject col_brushToolCurrent_spray;
        //Pencil tool current.
        public GameObject col_pencilToolCurrent_pencil;

        /// <summary>
        /// Most tools appear once in each of the col_, hi_, btn_ and obj_ groups under the same
        /// suffix. Adding a tool means adding a field to each group and assigning it in the scene.
        /// </summary>
        public GameObject col_brushTool_brush;
        public GameObject col_brushTool_paint;
        public GameObject col_brushTool_spray;
        public GameObject col_pencilTool_pencil;
        //Shapetool current.
        public GameObject col_shapeToolCurrent_triangle;
        public GameObject col_shapeToolCurrent_square;
        public GameObject col_shapeToolCurrent_circle;
        public GameObject col_shapeToolCurrent_diamond;

        public GameObject col_shapeTool_triangle;
        public GameObject col_shapeTool_square;
        public GameObject col_shapeTool_circle;
        public GameObject col_shapeTool_diamond;

        /// <summary>
        /// These two brush size slider objects are separate from slider_toolSize and are not read
        /// by this class.
        /// </summary>
        public GameObject col_brushSizeSlider_dot;
        public GameObject col_brushSizeSlider_slideBGD;
        
        /// <summary>
        /// The eraser has four variants, and each one has a plain field and a Current field, like
        /// the brush and shape tools above.
        /// </summary>
        public GameObject col_eraserTool_standard;
        public GameObject col_eraserTool_paw;
        public GameObject col_eraserTool_star;
        public GameObject col_eraserTool_heart;
        public GameObject col_eraserToolCurrent_standard;
        public GameObject col_eraserToolCurrent_paw;
        public GameObject col_eraserToolCurrent_star;
        public GameObject col_eraserToolCurrent_heart;

        /// <summary>
        /// The hi_ fields mirror the col_ tool and palette fields one for one. The smudge tool has
        /// a hi_ entry but no col_ entry.
        /// </summary>
        public GameObject hi_activePalette01;
        public GameObject hi_activePalette02;
        public GameObject hi_activePalette03;
        public GameObject hi_activePalette04;
        public GameObject hi_activePalette05;
        public GameObject hi_activePalette06;
        public GameObject hi_activePalette07;
        public GameObject hi_activePalette08;

        public GameObject hi_brushTool_brush;
        public GameObject hi_brushTool_paint;
        public GameObject hi_brushTool_spray;

        public GameObject hi_pencilTool_pencil;

        public GameObject hi_shapeTool_triangle;
        public GameObject hi_shapeTool_square;
        public GameObject hi_shapeTool_circle;
        public GameObject hi_shapeTool_diamond;

        public GameObject hi_eraserTool_standard;
        public GameObject hi_eraserTool_paw;
        public GameObject hi_eraserTool_star;
        public GameObject hi_eraserTool_heart;

        public GameObject hi_smudgeTool;

        //Required for equalising the UIButton state number.
        public UIButton btn_colorWheelButton;
        /// <summary>
        /// No method here reads or changes these buttons, so their states are set only by the
        /// scene.
        /// </summary>
        public UIButton btn_exitButton;
        public UIButton btn_undoButton;
        public UIButton btn_saveButton;
        public UIButton btn_recycleButton;
        
        /// <summary>
        /// Palette buttons follow the same 01 to 08 numbering as col_activePalette and
        /// hi_activePalette, so index 03 in one group goes with index 03 in the others.
        /// </summary>
        public UIButton btn_activePalette01;
        public UIButton btn_activePalette02;
        public UIButton btn_activePalette03;
        public UIButton btn_activePalette04;
        public UIButton btn_activePalette05;
        public UIButton btn_activePalette06;
        public UIButton btn_activePalette07;
        public UIButton btn_activePalette08;

        public UIButton btn_brushTool_brush;
        public UIButton btn_brushTool_paint;
        public UIButton btn_brushTool_spray;
        public UIButton btn_pencilTool_pencil;

        public UIButton btn_shapeTool_triangle;
        public UIButton btn_shapeTool_square;
        public UIButton btn_shapeTool_circle;
        public UIButton btn_shapeTool_diamond;

        public UIButton btn_eraserTool_standard;
        public UIButton btn_eraserTool_paw;
        public UIButton btn_eraserTool_star;
        public UIButton btn_eraserTool_heart;
        
        /// <summary>
        /// Smudge is the only tool with a single button and no variants.
        /// </summary>
        public UIButton btn_smudgeTool;

        //UI Button Shelves (tool options).
        public UIButton btn_shelf_brushTool;


        //Needed for swapping sprites dynamically, but no button states.
        //Tool size indicators.
        public GameObject obj_brushToolCurrent_brush;
        /// <summary>
        /// Per the comment above, these obj_ fields are only sprite holders. They pair with the
        /// col_ Current fields through the same suffix.
        /// </summary>
        public GameObject obj_brushToolCurrent_paint;
        public GameObject obj_brushToolCurrent_spray;
        public GameObject obj_pencilToolCurrent_pencil;
        public GameObject obj_shapeToolCurrent_triangle;
        public GameObject obj_shapeToolCurrent_square;
        public GameObject obj_shapeToolCurrent_circle;
        public GameObject obj_shapeToolCurrent_diamond;
        public GameObject obj_eraserToolCurrent_standard;
        public GameObject obj_eraserToolCurrent_paw;
        public GameObject obj_eraserToolCurrent_star;
        public GameObject obj_eraserToolCurrent_heart;

        /// <summary>
        /// The smudge tool has one indicator because it has no variants.
        /// </summary>
        public GameObject obj_smudgeToolCurrent;

        /// <summary>
        /// Slider for tool size; this class does not read its value.
        /// </summary>
        public UISlider slider_toolSize;

        /// <summary>
        /// The quit popup has its own yes/no buttons and labels, separate from the clear popup.
        /// </summary>
        public GameObject obj_quitConfirmationPopup;
        /// <summary>
        /// The labels are separate from their buttons, so the yes and no text can be changed
        /// without touching the button objects.
        /// </summary>
        public UIButton btn_quitConfirmationYes;
        public UIButton btn_quitConfirmationNo;
        public UILabel txt_quitConfirmationMessage;
        public UILabel txt_quitConfirmationYes;
        public UILabel txt_quitConfirmationNo;        

        /// <summary>
        /// The clear popup mirrors the quit popup field for field. No method here shows or hides
        /// either popup, so their visibility comes from whatever the scene wires to them.
        /// </summary>
        public GameObject obj_clearConfirmationPopup;
        public UIButton btn_clearConfirmationYes;
        public UIButton btn_clearConfirmationNo;
        public UILabel txt_clearConfirmationMessage;
        public UILabel txt_clearConfirmationYes;
        public UILabel txt_clearConfirmationNo;


        // Use this for initialization
        void Start()
        {
            
        }

        /// <summary>
        /// Takes a color for the UI but does nothing with it.
        /// </summary>
        public void SetUIColor(Color inColor)
        {
        }

        /// <summary>
        /// TestButton has no statements, so any button wired to it has no effect.
        /// </summary>
        public void TestButton()
        {
            
        }

		///////////////////
		//COLOR PICKER BTN.
		///////////////////
        public void BTN_colorPicker_Clicked()
        {
			// Toggles the picker; a second press hides it again.
			colorPickerContainer.SetActive(!colorPickerContainer.activeSelf);
        }


		//////////////////
		//UNDO BUTTON BTN.
		//////////////////
        public void BTN_undo_Clicked()
        {
        }

		
		///////////////////
		//SAVE BUTTON BTN.
		///////////////////
        public void BTN_save_Clicked()
        {
		}

		////////////////////
		//RECYCLE BUTTON BTN.
		////////////////////
		public void BTN_recycle_Clicked()
        {
        }

		/////////////////
		//EXIT ACTIVITY.
		/////////////////
        public void BTN_exit_Clicked()
        {
        }
    }
}

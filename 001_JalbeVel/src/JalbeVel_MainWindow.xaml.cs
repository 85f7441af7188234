/*
 * Code-behind for a Tekla Structures plugin dialog that keeps its controls consistent with each
 * other and with a shared view model. The constructor scales the font and stores the view model,
 * and the Loaded handler caps the window size and pulls it back on screen. The OK, Apply, Modify,
 * Get, On/Off and Cancel buttons hand off to the PluginWindowBase methods. Paired bolt-grade lists
 * mirror each other and feed the diameter lists, and material choosers read from and write to
 * fields of the view model. Several combo boxes decide which tabs, frames and images are shown or
 * enabled, and each is refreshed both on load and on every selection change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;

namespace WelriVo
{
    public partial class JalbeVel_MainWindow : Tekla.Structures.Dialog.PluginWindowBase
    {
        /// <summary>
        /// View model shared with the material choosers: their SelectClicked handlers read from it
        /// and their SelectionDone handlers write back to it, so it must be set before any chooser
        /// is used.
        /// </summary>
        public JalbeVel_MainWindowViewModel dataModel;

        /// <summary>
        /// This is the main window of the UI that pops up after the user launches the plugin
        /// </summary>
        public JalbeVel_MainWindow(JalbeVel_MainWindowViewModel DataModel)
        {
            // Scales the base size of 12 by the ratio from GetWindowsScaling, so a ratio of 1.5
            // gives a font size of 18; it is set before InitializeComponent builds the controls
            // from markup.
            FontSize = 12 * GetWindowsScaling();
            InitializeComponent();
            // Stored after InitializeComponent; the Loaded and chooser handlers that read it run
            // later, once the window is shown, so they find it already set.
            dataModel = DataModel;
        }

        /// <summary>
        /// Limits the size the window already has, so a smaller window keeps its size because
        /// Math.Min picks the lower value. On a primary screen 1920 by 1080 units, the width is
        /// capped at 1200 and the height at 945.
        /// </summary>
        private void MainFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // set the height/width of the window automatically using the primary monitor resolution as a reference
            Width = Math.Min(Width, 0.625 * SystemParameters.PrimaryScreenWidth);
            Height = Math.Min(Height, 0.875 * SystemParameters.PrimaryScreenHeight);

            // Move the window back on screen if it starts offscreen
            if (this.Top < 0)
            {
                // Places the top edge 25 units down; only negative positions are corrected, so a
                // window lying past the bottom or right edge stays where it is.
                this.Top = 25;
            }
            if (this.Left < 0)
            {
                this.Left = 25;
            }
        }

        /// <summary>
        /// Ratio between the primary screen's width in pixels and its width in device-independent units
        /// </summary>
        public static double GetWindowsScaling()
        {
            // Bounds.Width is an int but the divisor is a double, so the division keeps its
            // fraction. A screen 2880 pixels wide that WPF reports as 1920 units gives 1.5, and
            // equal widths give 1.
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth;
        }

        /// <summary>
        /// Code for "Apply" button 
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_ApplyClicked(object sender, EventArgs e)
        {
            // Apply, Get, Modify and ToggleSelection come from PluginWindowBase; these button
            // handlers only route clicks to them.
            this.Apply();
        }

        /// <summary>
        /// Code for "Cancel" button 
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_CancelClicked(object sender, EventArgs e)
        {
            // Closes without calling Apply, so values edited since the last Apply or OK are not
            // passed on by this button.
            this.Close();
        }

        /// <summary>
        /// Code for "Get" button 
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_GetClicked(object sender, EventArgs e)
        {
            this.Get();
        }

        /// <summary>
        /// Code for "Modify" button 
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_ModifyClicked(object sender, EventArgs e)
        {
            this.Modify();
        }

        /// <summary>
        /// Code for "OK" button
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_OkClicked(object sender, EventArgs e)
        {
            // Apply runs first, while the window and its controls still exist, and only then is
            // the window closed; this is what separates OK from Cancel.
            this.Apply();
            this.Close();
        }

        /// <summary>
        /// Code for "On/Off" button
        /// </summary>
        private void WPFOkApplyModifyGetOnOffCancel_OnOffClicked(object sender, EventArgs e)
        {
            // Routes the On/Off button to the base class toggle with no extra handling here.
            this.ToggleSelection();
        }

        // ****************** Bolt Grade Items ********************** //

        private void boltCatalogStd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Changed_B1_Bolt_Grade();
        }

        /// <summary>
        /// Both the Loaded event and the selection change go through the same method, so the
        /// diameter lists are filled for the grade shown at startup as well as after the user picks
        /// another.
        /// </summary>
        private void DF_bolt_grade_Loaded(object sender, RoutedEventArgs e)
        {
            Changed_B1_Bolt_Grade();
        }

        /// <summary>
        /// Keeps the two Beam 1 grade lists in step: the chosen grade's bolt sizes become the
        /// source for both Beam 1 diameter lists, and the other grade list is set to the same item.
        /// Changed_B1_R3_Bolt_Grade does the mirror image, so picking a grade in either list ends
        /// with both grade lists and both diameter lists agreeing.
        /// </summary>
        private void Changed_B1_Bolt_Grade()
        {
            // With no grade selected nothing changes, and the diameter lists keep whatever source
            // they had before.
            if (DF_bolt_grade.SelectedItem != null)
            {
                // Beam 1 items
                DF_B1_Diameter.ItemsSource = DF_bolt_grade.BoltSizes;
                DF_R3_B1_Diameter.ItemsSource = DF_bolt_grade.BoltSizes;

                // SelectedItem is typed object, so this compares references. Setting the other
                // list can raise its own selection change and call the mirror method; by then both
                // hold the same item, the check fails there and the exchange ends after one round.
                if (DF_R3_bolt_grade.SelectedItem != DF_bolt_grade.SelectedItem)
                {
                    DF_R3_bolt_grade.SelectedItem = DF_bolt_grade.SelectedItem;
                }
            }
        }

        private void boltCatalogStd_R3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Changed_B1_R3_Bolt_Grade();
        }

        private void DF_R3_bolt_grade_Loaded(object sender, RoutedEventArgs e)
        {
            Changed_B1_R3_Bolt_Grade();
        }

        /// <summary>
        /// Mirror of Changed_B1_Bolt_Grade with the roles of the two Beam 1 grade lists swapped.
        /// </summary>
        private void Changed_B1_R3_Bolt_Grade()
        {
            if (DF_R3_bolt_grade.SelectedItem != null)
            {
                // Beam 1 items
                DF_B1_Diameter.ItemsSource = DF_R3_bolt_grade.BoltSizes;
                DF_R3_B1_Diameter.ItemsSource = DF_R3_bolt_grade.BoltSizes;

                if (DF_bolt_grade.SelectedItem != DF_R3_bolt_grade.SelectedItem)
                {
                    DF_bolt_grade.SelectedItem = DF_R3_bolt_grade.SelectedItem;
                }
            }
        }

        private void boltCatalog2Std_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Changed_B2_Bolt_Grade();
        }

        private void DF_bolt_grade2_Loaded(object sender, RoutedEventArgs e)
        {
            Changed_B2_Bolt_Grade();
        }

        /// <summary>
        /// Beam 2 counterpart of the Beam 1 pair: DF_bolt_grade_b2 and DF_R3_B2_bolt_grade feed
        /// both Beam 2 diameter lists and copy their selection to each other, with the same null
        /// check and the same equality check against looping.
        /// </summary>
        private void Changed_B2_Bolt_Grade()
        {
            if (DF_bolt_grade_b2.SelectedItem != null)
            {
                DF_B2_Diameter.ItemsSource = DF_bolt_grade_b2.BoltSizes;
                DF_R3_B2_Diameter.ItemsSource = DF_bolt_grade_b2.BoltSizes;

                if (DF_R3_B2_bolt_grade.SelectedItem != DF_bolt_grade_b2.SelectedItem)
                {
                    DF_R3_B2_bolt_grade.SelectedItem = DF_bolt_grade_b2.SelectedItem;
                }
            }
        }

        private void boltCatalog2Std_R3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Changed_B2_R3_Bolt_Grade();
        }

        private void DF_bolt_grade2_R3_Loaded(object sender, RoutedEventArgs e)
        {
            Changed_B2_R3_Bolt_Grade();
        }

        /// <summary>
        /// Mirror of Changed_B2_Bolt_Grade, starting from the second Beam 2 grade list.
        /// </summary>
        private void Changed_B2_R3_Bolt_Grade()
        {
            if (DF_R3_B2_bolt_grade.SelectedItem != null)
            {
                DF_B2_Diameter.ItemsSource = DF_R3_B2_bolt_grade.BoltSizes;
                DF_R3_B2_Diameter.ItemsSource = DF_R3_B2_bolt_grade.BoltSizes;

                if (DF_bolt_grade_b2.SelectedItem != DF_R3_B2_bolt_grade.SelectedItem)
                {
                    DF_bolt_grade_b2.SelectedItem = DF_R3_B2_bolt_grade.SelectedItem;
                }
            }
        }

        // ****************** Material Catalog ********************** //

        // Beam 1 Cover Plate
        private void b1_t1mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            // Each chooser works in two steps: SelectClicked preloads the chooser with the model's
            // current material so it opens on that value, and SelectionDone copies the user's pick
            // back into the model.
            b1_t1mtlgrade_chooser.SelectedMaterial = dataModel.b1_t1mtlgrade;
        }

        private void b1_t1mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t1mtlgrade = b1_t1mtlgrade_chooser.SelectedMaterial;
        }

        private void b1_r3_t1mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            // This R3 chooser reads and writes the same field, b1_t1mtlgrade, as the cover plate
            // chooser above, so a material picked in either one shows up when the other opens; the
            // Beam 1 and Beam 2 shear tab pairs share their fields the same way.
            R3_b1_t1mtlgrade_chooser.SelectedMaterial = dataModel.b1_t1mtlgrade;
        }

        private void b1_r3_t1mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t1mtlgrade = R3_b1_t1mtlgrade_chooser.SelectedMaterial;
        }

        // Beam 1 Fuse Plate
        private void b1_t2mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b1_t2mtlgrade_chooser.SelectedMaterial = dataModel.b1_t2mtlgrade;
        }

        private void b1_t2mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t2mtlgrade = b1_t2mtlgrade_chooser.SelectedMaterial;
        }

        private void b1_r3_t2mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            // Unlike the cover plate pair, this R3 chooser has its own field, r3_b1_t2mtlgrade, so
            // it can hold a different material from b1_t2mtlgrade; the Beam 2 fuse plate and the
            // Beam 1 top plate pairs follow this pattern.
            R3_b1_t2mtlgrade_chooser.SelectedMaterial = dataModel.r3_b1_t2mtlgrade;
        }

        private void b1_r3_t2mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.r3_b1_t2mtlgrade = R3_b1_t2mtlgrade_chooser.SelectedMaterial;
        }

        // DF 2: Beam 2 Fuse Plate
        private void b2_t2mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b2_t2mtlgrade_chooser.SelectedMaterial = dataModel.b2_t2mtlgrade;
        }

        private void b2_t2mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b2_t2mtlgrade = b2_t2mtlgrade_chooser.SelectedMaterial;
        }

        private void b2_r3_t2mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            R3_b2_t2mtlgrade_chooser.SelectedMaterial = dataModel.r3_b2_t2mtlgrade;
        }

        private void b2_r3_t2mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.r3_b2_t2mtlgrade = R3_b2_t2mtlgrade_chooser.SelectedMaterial;
        }


        // Beam 1 Shear Tab
        private void b1_t3mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b1_t3mtlgrade_chooser.SelectedMaterial = dataModel.b1_t3mtlgrade;
        }

        private void b1_t3mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t3mtlgrade = b1_t3mtlgrade_chooser.SelectedMaterial;
        }

        private void b1_r3_t3mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            R3_b1_t3mtlgrade_chooser.SelectedMaterial = dataModel.b1_t3mtlgrade;
        }

        private void b1_r3_t3mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t3mtlgrade = R3_b1_t3mtlgrade_chooser.SelectedMaterial;
        }


        // Beam 2 Shear Tab
        private void b2_t3mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b2_t3mtlgrade_chooser.SelectedMaterial = dataModel.b2_t3mtlgrade;
        }

        private void b2_t3mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b2_t3mtlgrade = b2_t3mtlgrade_chooser.SelectedMaterial;
        }

        private void b2_r3_t3mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            R3_b2_t3mtlgrade_chooser.SelectedMaterial = dataModel.b2_t3mtlgrade;
        }

        private void b2_r3_t3mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b2_t3mtlgrade = R3_b2_t3mtlgrade_chooser.SelectedMaterial;
        }

        // Beam 1 Top Plate
        private void b1_t4mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b1_t4mtlgrade_chooser.SelectedMaterial = dataModel.b1_t4mtlgrade;
        }

        private void b1_t4mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t4mtlgrade = b1_t4mtlgrade_chooser.SelectedMaterial;
        }

        private void b1_r3_t4mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            R3_b1_t4mtlgrade_chooser.SelectedMaterial = dataModel.r3_b1_t4mtlgrade;
        }

        private void b1_r3_t4mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.r3_b1_t4mtlgrade = R3_b1_t4mtlgrade_chooser.SelectedMaterial;
        }

        // Beam 2 Top Plate
        private void b2_t4mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            // From here on, the Beam 2 top plate, continuity, roof, second shear tab and bridge
            // plates each have a single chooser bound to one model field, with no R3 twin.
            b2_t4mtlgrade_chooser.SelectedMaterial = dataModel.b2_t4mtlgrade;
        }

        private void b2_t4mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b2_t4mtlgrade = b2_t4mtlgrade_chooser.SelectedMaterial;
        }


        // Beam 1 Cont Plate
        private void b1_t5mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b1_t5mtlgrade_chooser.SelectedMaterial = dataModel.b1_t5mtlgrade;
        }

        private void b1_t5mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t5mtlgrade = b1_t5mtlgrade_chooser.SelectedMaterial;
        }

        // Beam 1 Roof Plate
        private void b1_t6mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b1_t6mtlgrade_chooser.SelectedMaterial = dataModel.b1_t6mtlgrade;
        }

        private void b1_t6mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t6mtlgrade = b1_t6mtlgrade_chooser.SelectedMaterial;
        }

        // Beam 1 Shear Tab 2
        private void b1_t7mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b1_t7mtlgrade_chooser.SelectedMaterial = dataModel.b1_t7mtlgrade;
        }

        private void b1_t7mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t7mtlgrade = b1_t7mtlgrade_chooser.SelectedMaterial;
        }

        // Beam 1 Bridge Plate
        private void b1_t8mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b1_t8mtlgrade_chooser.SelectedMaterial = dataModel.b1_t8mtlgrade;
        }

        private void b1_t8mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b1_t8mtlgrade = b1_t8mtlgrade_chooser.SelectedMaterial;
        }

        // Beam 2 Bridge Plate
        private void b2_t8mtlgrade_chooser_SelectClicked(object sender, EventArgs e)
        {
            b2_t8mtlgrade_chooser.SelectedMaterial = dataModel.b2_t8mtlgrade;
        }

        private void b2_t8mtlgrade_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.b2_t8mtlgrade = b2_t8mtlgrade_chooser.SelectedMaterial;
        }

        // Shank Type
        private void DF_g1_screwdin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the diameter list follows the shank type; unlike the bolt grades there is no
            // second list to keep in step, and with nothing selected the diameter list keeps its
            // current source.
            if (DF_g1_screwdin.SelectedItem != null)
            {
                DF_G1_Diameter.ItemsSource = DF_g1_screwdin.BoltSizes;
            }
        }

        private void DF_g1_screwdin_Loaded(object sender, RoutedEventArgs e)
        {
            // Same update on load, so the diameter list matches the shank type shown when the
            // window opens.
            if (DF_g1_screwdin.SelectedItem != null)
            {
                DF_G1_Diameter.ItemsSource = DF_g1_screwdin.BoltSizes;
            }
        }

        private void df_g1mat_chooser_SelectClicked(object sender, EventArgs e)
        {
            // Material for the first shank type, read into the chooser and written back the same
            // way as the plate materials.
            df_g1mat_chooser.SelectedMaterial = dataModel.df_g1mat;
        }

        private void df_g1mat_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.df_g1mat = df_g1mat_chooser.SelectedMaterial;
        }

        private void DF_g2_screwdin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Second shank type, handled exactly like the first with its own diameter list and
            // material field.
            if (DF_g2_screwdin.SelectedItem != null)
            {
                DF_G2_Diameter.ItemsSource = DF_g2_screwdin.BoltSizes;
            }
        }

        private void DF_g2_screwdin_Loaded(object sender, RoutedEventArgs e)
        {
            if (DF_g2_screwdin.SelectedItem != null)
            {
                DF_G2_Diameter.ItemsSource = DF_g2_screwdin.BoltSizes;
            }
        }

        private void df_g2mat_chooser_SelectClicked(object sender, EventArgs e)
        {
            df_g2mat_chooser.SelectedMaterial = dataModel.df_g2mat;
        }

        private void df_g2mat_chooser_SelectionDone(object sender, EventArgs e)
        {
            dataModel.df_g2mat = df_g2mat_chooser.SelectedMaterial;
        }

        private void DF_Conn_Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Conn_Type_Changed();
        }

        private void DF_Conn_Type_Loaded(object sender, RoutedEventArgs e)
        {
            // Run on load too, so the visible layout matches the connection type the window opens
            // with.
            Conn_Type_Changed();
        }

        /// <summary>
        /// Chooses the layout from the connection type index. Index 0 shows the R8 tabs, the plates
        /// tabs, Beam 3 and Beam 4, and the combine-plates, bent-plate and erection-aid frames, and
        /// hides the R3 tabs. Any other index, including -1 when nothing is selected, does the
        /// reverse and then picks a wide or narrow R3 layout. Controls are both hidden and
        /// disabled, and disabled controls take no input.
        /// </summary>
        private void Conn_Type_Changed()
        {
            // if Type 8 is selected, make R8 ui visible. else make R3 visible
            if (DF_Conn_Type.SelectedIndex == 0)
            {
                // This branch leaves the gap field and the R3 images and frames set by the other
                // branch exactly as they were.
                combinePlatesFrame.IsEnabled = true;
                combinePlatesFrame.Visibility = Visibility.Visible;
                R8_Beam1Tab.IsEnabled = true;
                R8_Beam1Tab.Visibility = Visibility.Visible;
                R8_Beam2Tab.IsEnabled = true;
                R8_Beam2Tab.Visibility = Visibility.Visible;
                Beam1PlatesTab.IsEnabled = true;
                Beam1PlatesTab.Visibility = Visibility.Visible;
                Beam2PlatesTab.IsEnabled = true;
                Beam2PlatesTab.Visibility = Visibility.Visible;
                bentExtContPlatesFrame.IsEnabled = true;
                bentExtContPlatesFrame.Visibility = Visibility.Visible;
                Beam3Tab.IsEnabled = true;
                Beam3Tab.Visibility = Visibility.Visible;
                Beam4Tab.IsEnabled = true;
                Beam4Tab.Visibility = Visibility.Visible;
                ErectionAidFrame.IsEnabled = true;
                ErectionAidFrame.Visibility = Visibility.Visible;
                R3_Beam1Tab.IsEnabled = false;
                // Hidden, not Collapsed, so hidden tabs and frames still take up their layout
                // space and the visible ones don't move.
                R3_Beam1Tab.Visibility = Visibility.Hidden;
                R3_Beam2Tab.IsEnabled = false;
                R3_Beam2Tab.Visibility = Visibility.Hidden;
                
            }
            else
            {
                // Index 1 shows the gap field, the C2 and C4 frames and the plate radius frame,
                // with the wide images; every other non-zero index hides these and shows the
                // narrow images instead.
                if (DF_Conn_Type.SelectedIndex == 1)
                {
                    DF_B1_R3_Gap.IsEnabled = true;
                    DF_B1_R3_Gap.Visibility = Visibility.Visible;
                    Beam1_R3MainImage.Visibility = Visibility.Visible;
                    Beam2_R3MainImage.Visibility = Visibility.Visible;
                    Beam1_R3NarrowMainImage.Visibility = Visibility.Hidden;
                    Beam2_R3NarrowMainImage.Visibility = Visibility.Hidden;
                    R3_Beam1_C2.Visibility = Visibility.Visible;
                    R3_Beam1_C2.IsEnabled = true;
                    R3_Beam1_C4_frame.Visibility = Visibility.Visible;
                    R3_Beam1_C4_frame.IsEnabled = true;
                    R3_Beam2_C4_frame.Visibility = Visibility.Visible;
                    R3_Beam2_C4_frame.IsEnabled = true;
                    DF_R3_PltRad_Frame.Visibility = Visibility.Visible;
                    DF_R3_PltRad_Frame.IsEnabled = true;
                    B1_R3_Ext_Image.Visibility = Visibility.Visible;
                    B1_R3Narrow_Ext_Image.Visibility = Visibility.Hidden;
                    B2_R3_Ext_Image.Visibility = Visibility.Visible;
                    B2_R3Narrow_Ext_Image.Visibility = Visibility.Hidden;
                }
                else
                {
                    DF_B1_R3_Gap.IsEnabled = false;
                    DF_B1_R3_Gap.Visibility = Visibility.Hidden;
                    Beam1_R3MainImage.Visibility = Visibility.Hidden;
                    Beam2_R3MainImage.Visibility = Visibility.Hidden;
                    Beam1_R3NarrowMainImage.Visibility = Visibility.Visible;
                    Beam2_R3NarrowMainImage.Visibility = Visibility.Visible;
                    R3_Beam1_C2.Visibility = Visibility.Hidden;
                    R3_Beam1_C2.IsEnabled = false;
                    R3_Beam1_C4_frame.Visibility = Visibility.Hidden;
                    R3_Beam1_C4_frame.IsEnabled = false;
                    R3_Beam2_C4_frame.Visibility = Visibility.Hidden;
                    R3_Beam2_C4_frame.IsEnabled = false;
                    DF_R3_PltRad_Frame.Visibility = Visibility.Hidden;
                    DF_R3_PltRad_Frame.IsEnabled = false;
                    B1_R3_Ext_Image.Visibility = Visibility.Hidden;
                    B1_R3Narrow_Ext_Image.Visibility = Visibility.Visible;
                    B2_R3_Ext_Image.Visibility = Visibility.Hidden;
                    B2_R3Narrow_Ext_Image.Visibility = Visibility.Visible;
                }


                // Common to every non-zero index: the R8-only tabs and frames are hidden and
                // disabled and the R3 tabs are shown.
                ErectionAidFrame.IsEnabled = false;
                ErectionAidFrame.Visibility = Visibility.Hidden;
                combinePlatesFrame.IsEnabled = false;
                combinePlatesFrame.Visibility = Visibility.Hidden;
                // Reset to the first entry so the combine-plates option doesn't keep a value the
                // user can no longer see or change while its frame is hidden.
                DF_Combine_Plates.SelectedIndex = 0;
                R8_Beam1Tab.IsEnabled = false;
                R8_Beam1Tab.Visibility = Visibility.Hidden;
                R8_Beam2Tab.IsEnabled = false;
                R8_Beam2Tab.Visibility = Visibility.Hidden;
                Beam1PlatesTab.IsEnabled = false;
                Beam1PlatesTab.Visibility = Visibility.Hidden;
                Beam2PlatesTab.IsEnabled = false;
                Beam2PlatesTab.Visibility = Visibility.Hidden;
                bentExtContPlatesFrame.IsEnabled = false;
                bentExtContPlatesFrame.Visibility = Visibility.Hidden;
                Beam3Tab.IsEnabled = false;
                Beam3Tab.Visibility = Visibility.Hidden;
                Beam4Tab.IsEnabled = false;
                Beam4Tab.Visibility = Visibility.Hidden;
                // Same reset for the bent extension plate option, whose frame is hidden just
                // above.
                DF_Bent_Ext_Plate.SelectedIndex = 0;
                // Shown last, after every R8 control has been hidden, so in this branch both R3
                // tabs end up visible and enabled.
                R3_Beam1Tab.IsEnabled = true;
                R3_Beam1Tab.Visibility = Visibility.Visible;
                R3_Beam2Tab.IsEnabled = true;
                R3_Beam2Tab.Visibility = Visibility.Visible;


            }
        }

        private void DF_DiffTopMPB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shares one method with the Loaded handler so the drag frames match the initial
            // selection.
            Changed_Drag_Condition();
        }

        private void DF_DiffTopMPB_Loaded(object sender, RoutedEventArgs e)
        {
            Changed_Drag_Condition();
        }

        /// <summary>
        /// Index 0 hides and disables all four drag frames, for Beam 1 and Beam 2 on both layouts;
        /// any other index, including -1 with nothing selected, shows and enables all four.
        /// </summary>
        private void Changed_Drag_Condition()
        {
            if (DF_DiffTopMPB.SelectedIndex == 0)
            {
                DF_B1_Drag_Frame.IsEnabled = false;
                DF_B1_Drag_Frame.Visibility = Visibility.Hidden;
                DF_B2_Drag_Frame.IsEnabled = false;
                DF_B2_Drag_Frame.Visibility = Visibility.Hidden;
                DF_B1_R3_Drag_Frame.IsEnabled = false;
                DF_B1_R3_Drag_Frame.Visibility = Visibility.Hidden;
                DF_B2_R3_Drag_Frame.IsEnabled = false;
                DF_B2_R3_Drag_Frame.Visibility = Visibility.Hidden;
            }
            else
            {
                DF_B1_Drag_Frame.IsEnabled = true;
                DF_B1_Drag_Frame.Visibility = Visibility.Visible;
                DF_B2_Drag_Frame.IsEnabled = true;
                DF_B2_Drag_Frame.Visibility = Visibility.Visible;
                DF_B1_R3_Drag_Frame.IsEnabled = true;
                DF_B1_R3_Drag_Frame.Visibility = Visibility.Visible;
                DF_B2_R3_Drag_Frame.IsEnabled = true;
                DF_B2_R3_Drag_Frame.Visibility = Visibility.Visible;
            }
        }

        private void DF_Roof_Cap_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Changed_Roof_Cap_Plate();
        }

        private void DF_Roof_Cap_Loaded(object sender, RoutedEventArgs e)
        {
            Changed_Roof_Cap_Plate();
        }

        /// <summary>
        /// Runs on load and on each selection change. Exactly one of the roof and continuity plate
        /// spec panels is visible at a time, and the Beam 2 R3 fuse plate title is rewritten to
        /// match; any non-zero index, including -1, takes the roof plate branch.
        /// </summary>
        private void Changed_Roof_Cap_Plate()
        {
            // Only cont plate is available: Beam 1 Roof Plate specs is disabled, Beam 2's top plate will say 'top and bottom'
            if (DF_Roof_Cap.SelectedIndex == 0)
            {
                Beam1RoofPlateSpecs.IsEnabled = false;
                Beam1RoofPlateSpecs.Visibility = Visibility.Hidden;
                Beam1ContPlateSpecs.IsEnabled = true;
                Beam1ContPlateSpecs.Visibility = Visibility.Visible;
                Beam2_R3_FusePlate_title.Content = "Top & Bottom Plate (T2)";
            }
            // Only roof plate is available: Beam2's top plate will be set to "bottom plate"
            else
            {
                Beam1RoofPlateSpecs.IsEnabled = true;
                Beam1RoofPlateSpecs.Visibility = Visibility.Visible;
                Beam1ContPlateSpecs.IsEnabled = false;
                Beam1ContPlateSpecs.Visibility = Visibility.Hidden;
                Beam2_R3_FusePlate_title.Content = "Bottom Plate (T2)";
            }
        }
    }
}

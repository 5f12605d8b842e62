using System;
using static DriveProBody.DPBClass;
using System.IO;


namespace DPSecureApp.Pages.Status
{
    /// <summary>
    /// Estimates remaining recording seconds from the camera drive's free space, using per-model
    /// constants or the reserved-space and clip-size values the camera reports.
    /// </summary>
    class CheckRemainingRecordingTime
    {
        /// <summary>
        /// Returns false with both outputs zero when the disk is not ready or reading the drive
        /// fails; otherwise recordingTime holds whole seconds.
        /// </summary>
        public static bool GetRecordingTimeInSecs(DPBCamera dpb, out double freeSpaceGB, out uint recordingTime)
        {
            freeSpaceGB = 0;
            recordingTime = 0;

            if (!dpb.diskStatus)
            {
                return false;
            }

            try
            {
                System.IO.DriveInfo usbDrive = new System.IO.DriveInfo(dpb.diskletter);

                long availableFreeSpace = usbDrive.AvailableFreeSpace;
                // Whole megabytes: the shift drops the remainder, so 1,610,612,736 bytes gives
                // 1536 MB.
                double freeSpaceMB = availableFreeSpace >> 20;

                // Unlike freeSpaceMB this keeps the fraction, so 1,610,612,736 bytes reports 1.5
                // GB.
                freeSpaceGB = availableFreeSpace / 1024.0 / 1024.0 / 1024.0;

                double reservedSpace = dpb.reservedSpace;
                double videoSize = dpb.videoSize;
                // A negative reserve or a non-positive clip size means the camera gave no usable
                // values, and videoSize is later a divisor, so the built-in table is used instead.
                if (reservedSpace < 0 || videoSize <= 0)
                {
                    CalculateWithHardcodedValues(dpb, ref freeSpaceMB);
                }
                else
                {
                    CalculateWithUSBCmdValues(dpb, ref freeSpaceMB);
                }

                // Convert.ToUInt32 rounds to the nearest integer and throws OverflowException past
                // uint.MaxValue, which the catch turns into a false return.
                recordingTime = Convert.ToUInt32(freeSpaceMB);  // Total recording time in seconds
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Converts freeSpaceMB in place: subtract the space each model keeps back, clamp at zero,
        /// divide by MB per clip and multiply by clip length in seconds. An unlisted model leaves
        /// the value as whole megabytes.
        /// </summary>
        private static void CalculateWithHardcodedValues(DPBCamera dpb, ref double freeSpaceMB)
		{
			string model = dpb.model;
			IsEnableStatement recordingMode = (IsEnableStatement)dpb.settings.RECORDINGMODE;
			RESOLUTION resolution = (RESOLUTION)dpb.settings.RESOLUTION;
			ushort resolutionValue = (ushort)resolution;

			switch (model)
			{
				case "DPB10":
					// Subtract before clamping so a nearly full disk yields 0 seconds instead of a
					// negative time.
					freeSpaceMB = freeSpaceMB - 600;
					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolution)
					{
						case RESOLUTION.FHD:
							// Example: 1164 MB free leaves 564 MB after the reserve; 564 / 282 *
							// 180 = 360 seconds.
							freeSpaceMB = freeSpaceMB / 282; // Calculate based on 282 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case RESOLUTION.HD:
							freeSpaceMB = freeSpaceMB / 167; // Calculate based on 167 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DPB10B":
					freeSpaceMB = freeSpaceMB - 600;
					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolution)
					{
						case RESOLUTION.FHD:
							freeSpaceMB = freeSpaceMB / 260; // Calculate based on 260 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case RESOLUTION.HD:
							freeSpaceMB = freeSpaceMB / 145; // Calculate based on 145 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DB5012":
					freeSpaceMB = freeSpaceMB - 600;
					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					// This model is keyed on the raw resolution value, not the RESOLUTION names,
					// so values 0 to 3 each have their own rate.
					switch (resolutionValue)
					{
						case 0:
							freeSpaceMB = freeSpaceMB / 351; // Calculate based on 351 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180;  // Convert back to seconds
							break;

						case 1:
							freeSpaceMB = freeSpaceMB / 262; // Calculate based on 262 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case 2:
							freeSpaceMB = freeSpaceMB / 156; // Calculate based on 156 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case 3:
							// The 3-minute rate does not apply here; this value uses a 30-minute
							// clip, so the multiplier is 1800.
							freeSpaceMB = freeSpaceMB / 862; // Calculate based on 862 MB per 30 mins
							freeSpaceMB = freeSpaceMB * 1800; // Convert back to seconds
							break;

						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DB5013":
					freeSpaceMB = freeSpaceMB - 600;
					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolutionValue)
					{
						case 0:
							freeSpaceMB = freeSpaceMB / 346; // Calculate based on 346 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180;  // Convert back to seconds
							break;

						case 1:
							freeSpaceMB = freeSpaceMB / 214; // Calculate based on 214 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case 2:
							freeSpaceMB = freeSpaceMB / 153; // Calculate based on 153 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case 3:
							freeSpaceMB = freeSpaceMB / 827; // Calculate based on 827 MB per 30 mins
							freeSpaceMB = freeSpaceMB * 1800;  // Convert back to seconds
							break;

						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DB5014":
					// With divisor and multiplier at 1, a resolution value outside 0 to 3 gives
					// free megabytes minus nothing, not zero.
					int offset = 0;
					int divisor = 1;
					int multiplier = 1;

					switch (resolutionValue)
					{
						case 0:      // 3840x2160P
							offset = 2000;
							divisor = 235;
							multiplier = 180;
							break;

						case 1:      // 3840x2160P30FPS
							offset = 2000;
							divisor = 235;
							multiplier = 180;
							break;

						case 2:      // 1920x1080P (FHD)
						case 3:      // 1920x1080P60FPS
							offset = 1400;
							divisor = 112;
							multiplier = 180;
							break;
					}

					// Example: 2235 MB at value 0 leaves 235 MB after the 2000 MB offset; 235 /
					// 235 * 180 = 180 seconds.
					freeSpaceMB = Math.Max(freeSpaceMB - offset, 0);
					freeSpaceMB = freeSpaceMB / divisor * multiplier;
					break;

				case "DPB20":
					freeSpaceMB = freeSpaceMB - 600;
					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolution)
					{
						case RESOLUTION.FHD: 
							freeSpaceMB = freeSpaceMB / 2737; // Calculate based on 2737 MB per 30 mins
							freeSpaceMB = freeSpaceMB * 1800; // Convert back to seconds
							break;

						case RESOLUTION.HD:
							freeSpaceMB = freeSpaceMB / 1587; // Calculate based on 1587 MB per 30 mins
							freeSpaceMB = freeSpaceMB * 1800; // Convert back to seconds
							break;

						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DPB52":
					freeSpaceMB = freeSpaceMB - 600;
					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolution)
					{
						case RESOLUTION.FHD:
							freeSpaceMB = freeSpaceMB / 355; // Calculate based on 355 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case RESOLUTION.HD:
							freeSpaceMB = freeSpaceMB / 181; // Calculate based on 181 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DPB30A":

					// With the pre-recording setting on, a larger reserve is subtracted, growing
					// with resolution; with it off the flat 600 MB applies.
					if (recordingMode == IsEnableStatement.Enable)
					{
						switch (resolution)
						{
							case RESOLUTION.FHD:
								freeSpaceMB = freeSpaceMB - 2300;
								break;

							case RESOLUTION.HD:
								freeSpaceMB = freeSpaceMB - 1800;
								break;

							case RESOLUTION.SD:
								freeSpaceMB = freeSpaceMB - 1300;
								break;

							default:
								freeSpaceMB = freeSpaceMB - 2300;
								break;
						};
					}
					else
					{
						freeSpaceMB = freeSpaceMB - 600;
					}

					// The clamp runs once, after either reserve, so both branches share it.
					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolution)
					{
						case RESOLUTION.FHD:
							freeSpaceMB = freeSpaceMB / 181; // Calculate based on 181 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case RESOLUTION.HD:
							freeSpaceMB = freeSpaceMB / 150; // Calculate based on 150 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case RESOLUTION.SD:
							freeSpaceMB = freeSpaceMB / 78; // Calculate based on 78 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DB5031":
				case "DB5032":
					if (recordingMode == IsEnableStatement.Enable)
					{
						switch (resolutionValue)
						{
							case 0:
								freeSpaceMB = freeSpaceMB - 2300;
								break;

							case 1:
								freeSpaceMB = freeSpaceMB - 2300;
								break;

							case 2:
								freeSpaceMB = freeSpaceMB - 1800;
								break;

							case 3:
								freeSpaceMB = freeSpaceMB - 1800;
								break;

							case 4:
								freeSpaceMB = freeSpaceMB - 1300;
								break;

							default:
								freeSpaceMB = freeSpaceMB - 2300;
								break;
						};
					}
					else
					{
						freeSpaceMB = freeSpaceMB - 600;
					}

					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolutionValue)
					{
						case 0: // 3840x2160P Max
							freeSpaceMB = freeSpaceMB / 219; // Calculate based on 219 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;
						case 1: // Change to same as above
							freeSpaceMB = freeSpaceMB / 219; // Calculate based on 219 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;
						case 2: // 2560x1440P
							freeSpaceMB = freeSpaceMB / 158; // Calculate based on 158 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;
						case 3: // 1920x1080P (Enhanced)
							freeSpaceMB = freeSpaceMB / 87;  // Calculate based on 87 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;
						case 4: // 1920x1080P (Std)
							freeSpaceMB = freeSpaceMB / 34;  // Calculate based on 34 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;
						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DB5033":
				case "DB5034":
					if (recordingMode == IsEnableStatement.Enable)
					{
						switch (resolutionValue)
						{
							case 0:
								freeSpaceMB = freeSpaceMB - 2300;
								break;

							case 1:
								freeSpaceMB = freeSpaceMB - 2300;
								break;

							case 2:
								freeSpaceMB = freeSpaceMB - 2300;
								break;

							case 3:
								freeSpaceMB = freeSpaceMB - 1300;
								break;

							case 4:
								freeSpaceMB = freeSpaceMB - 1300;
								break;

							default:
								freeSpaceMB = freeSpaceMB - 2300;
								break;
						};
					}
					else
					{
						freeSpaceMB = freeSpaceMB - 600;
					}

					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolutionValue)
					{
						case 0: // 3840x2160P Max
							freeSpaceMB = freeSpaceMB / 252; // Calculate based on 252 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;
						case 1:
							freeSpaceMB = freeSpaceMB / 252; // Calculate based on 252 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;
						case 2:
							freeSpaceMB = freeSpaceMB / 252; // Calculate based on 252 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;
						case 3: // 1920x1080P
							freeSpaceMB = freeSpaceMB / 840;  // Calculate based on 840 MB per 30 mins
							freeSpaceMB = freeSpaceMB * 1800; // Convert back to seconds
							break;
						case 4: // 1920x1080P 30FPS
							freeSpaceMB = freeSpaceMB / 320;  // Calculate based on 320 MB per 30 mins
							freeSpaceMB = freeSpaceMB * 1800; // Convert back to seconds
							break;
						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DPB60A":
				case "DB5051":
				case "DB5052":

					if (recordingMode == IsEnableStatement.Enable)
					{
						switch (resolution)
						{
							case RESOLUTION.FHD:
								freeSpaceMB = freeSpaceMB - 2300;
								break;

							case RESOLUTION.HD:
								freeSpaceMB = freeSpaceMB - 1800;
								break;

							case RESOLUTION.SD:
								freeSpaceMB = freeSpaceMB - 1300;
								break;

							default:
								freeSpaceMB = freeSpaceMB - 2300;
								break;
						};
					}
					else
					{
						freeSpaceMB = freeSpaceMB - 600;
					}

					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolution)
					{
						// These cases reuse the RESOLUTION names, but the inline labels give this
						// family's own frame sizes.
						case RESOLUTION.FHD: // 3840x2160P Max
							freeSpaceMB = freeSpaceMB / 171; // Calculate based on 171 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case RESOLUTION.HD: // 2560x1440P
							freeSpaceMB = freeSpaceMB / 150; // Calculate based on 150 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						case RESOLUTION.SD: // 1920x1080P (Enhanced)
							freeSpaceMB = freeSpaceMB / 78;  // Calculate based on 78 MB per 3 mins
							freeSpaceMB = freeSpaceMB * 180; // Convert back to seconds
							break;

						default:
							freeSpaceMB = 0;
							break;
					}
					break;

				case "DB5060":
					if (recordingMode == IsEnableStatement.Enable)
					{
						switch (resolutionValue)
						{
							case 0:
								freeSpaceMB = freeSpaceMB - 2300;
								break;

							case 1:
								freeSpaceMB = freeSpaceMB - 2300;
								break;

							case 2:
								freeSpaceMB = freeSpaceMB - 1300;
								break;

							case 3:
								freeSpaceMB = freeSpaceMB - 1300;
								break;

							default:
								freeSpaceMB = freeSpaceMB - 2300;
								break;
						};
					}
					else
					{
						freeSpaceMB = freeSpaceMB - 600;
					}

					freeSpaceMB = Math.Max(freeSpaceMB, 0);

					switch (resolutionValue)
					{
						case 0:      // 4K UHD
							// Example: 852 MB with pre-recording off leaves 252 MB; 252 / 252 *
							// 180 = 180 seconds.
							freeSpaceMB = freeSpaceMB / 252;
							freeSpaceMB = freeSpaceMB * 180;
							break;
						case 1:      // 4K UHD 30FPS
							freeSpaceMB = freeSpaceMB / 252;
							freeSpaceMB = freeSpaceMB * 180;
							break;
						case 2:      // 2K HD
							freeSpaceMB = freeSpaceMB / 84;
							freeSpaceMB = freeSpaceMB * 180;
							break;
						case 3:      // FHD
							freeSpaceMB = freeSpaceMB / 32;
							freeSpaceMB = freeSpaceMB * 180;
							break;
						default:
							freeSpaceMB = 0;
							break;
					}
					break;
			}
		}


		/// <summary>
		/// Uses the reserve and the MB-per-3-minute clip size the camera reports. The caller
		/// ensures videoSize is positive before this divides by it.
		/// </summary>
		private static void CalculateWithUSBCmdValues(DPBCamera dpb, ref double freeSpaceMB)
		{
			string model = dpb.model;
			IsEnableStatement recordingMode = (IsEnableStatement)dpb.settings.RECORDINGMODE;
			double reservedSpace = dpb.reservedSpace;
			double videoSize = dpb.videoSize;

			// These models always subtract the reported reserve, whatever the pre-recording
			// setting; the others fall back to 600 MB when it is off.
			if ((model == "DB5013" || model == "DB5014" ||
				 model == "DB5033" || model == "DB5060" ||
				 model == "DB5070" || model == "DB5071"))
			{
				freeSpaceMB = freeSpaceMB - reservedSpace;
			}
			else
			{
				if (recordingMode == IsEnableStatement.Enable)
				{
					freeSpaceMB = freeSpaceMB - reservedSpace;
				}
				else
				{
					freeSpaceMB = freeSpaceMB - 600;
				}
			}
			freeSpaceMB = Math.Max(freeSpaceMB, 0);
			freeSpaceMB = freeSpaceMB / videoSize;
			// videoSize is taken as megabytes per 180-second clip: 540 MB left at 180 MB per clip
			// gives 540 seconds.
			freeSpaceMB = freeSpaceMB * 180;
		}
    }
}

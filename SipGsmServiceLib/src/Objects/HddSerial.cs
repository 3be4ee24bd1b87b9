/*
 * Reads the vendor, product, revision and serial strings of the drive holding an active boot
 * partition, using Win32 device I/O on \\.\PHYSICALDRIVEn handles. GetBootDrive probes drives in
 * order and picks the first whose partition layout has a boot entry. The four-argument
 * AddHDDPropertyToList then opens that drive, asks for its storage device descriptor and reads
 * each string at its offset inside the returned buffer. Results are kept in static fields shared
 * by every caller. Every public getter and list builder runs this whole query again on each call.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
namespace SipGsmServiceLib.Objects
{
	public class HddSerial
	{
		private enum STORAGE_BUS_TYPE
		{
			BusTypeUnknown = 0,
			BusTypeScsi,
			BusTypeAtapi,
			BusTypeAta,
			BusType1394,
			BusTypeSsa,
			BusTypeFibre,
			BusTypeUsb,
			BusTypeRAID,
			BusTypeMaxReserved = 127
		}
		private enum STORAGE_PROPERTY_ID
		{
			StorageDeviceProperty,
			StorageAdapterProperty
		}
		private enum STORAGE_QUERY_TYPE
		{
			PropertyStandardQuery,
			PropertyExistsQuery,
			PropertyMaskQuery,
			PropertyQueryMaxDefined
		}
		/// <summary>
		/// Marshalled field by field from the start of the descriptor buffer; each Offset field is
		/// a byte offset from that same start to an ANSI string, and the code treats zero as
		/// absent.
		/// </summary>
		private struct STORAGE_DEVICE_DESCRIPTOR
		{
			public uint Version;
			public uint Size;
			public char DeviceType;
			public char DeviceTypeModifier;
			public byte RemovableMedia;
			public byte CommandQueueing;
			public uint VendorIdOffset;
			public uint ProductIdOffset;
			public uint ProductRevisionOffset;
			public uint SerialNumberOffset;
			public HddSerial.STORAGE_BUS_TYPE BusType;
			public uint RawPropertiesLength;
			public IntPtr RawDeviceProperties;
		}
		/// <summary>
		/// Layout header of two 4-byte fields, which is why GetBootDrive advances 8 bytes to reach
		/// the first partition entry.
		/// </summary>
		public struct DRIVE_LAYOUT_INFORMATION
		{
			public uint PartitionCount;
			public uint Signature;
		}
		public struct PARTITION_INFORMATION
		{
			public long StartingOffset;
			public long PartitionLength;
			public int HiddenSectors;
			public int PartitionNumber;
			public byte PartitionType;
			public byte BootIndicator;
			public byte RecognizedPartition;
			public byte RewritePartition;
		}
		private struct STORAGE_PROPERTY_QUERY
		{
			public HddSerial.STORAGE_PROPERTY_ID PropertyId;
			public HddSerial.STORAGE_QUERY_TYPE QueryType;
			public IntPtr AdditionalParameters;
		}
		[DllImport("Kernel32.dll", EntryPoint = "CreateFile")]
		private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);
		[DllImport("Kernel32.dll", EntryPoint = "CloseHandle")]
		private static extern bool CloseHandle(IntPtr hObject);
		[DllImport("Kernel32.dll", EntryPoint = "DeviceIoControl")]
		private static extern bool DeviceIoControl(IntPtr hDevice, int dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);
		/// <summary>
		/// Replaced with GetBootDrive's result before every CreateFile in the property query.
		/// </summary>
		private static string DRIVE_NAME = "\\\\.\\PHYSICALDRIVE0";
		/// <summary>
		/// Cache of the last descriptor read, shared by all callers; the query copies it into its
		/// outputs first, so these values remain when the drive cannot be opened on a later call.
		/// </summary>
		private static string m_Vendor = string.Empty;
		private static string m_Product = string.Empty;
		private static string m_Revision = string.Empty;
		private static string m_Serial = string.Empty;
		private static int IOCTL_STORAGE_QUERY_PROPERTY = 2954240;
		private static int IOCTL_DISK_GET_DRIVE_LAYOUT = 475148;
		private static uint GENERIC_READ = 2147483648u;
		private static int FILE_SHARE_READ = 1;
		private static int FILE_SHARE_WRITE = 2;
		private static int OPEN_EXISTING = 3;
		private static int INVALID_HANDLE_VALUE = -1;
		private HddSerial()
		{
		}
		/// <summary>
		/// Returns a new list with a "Label: value" line only for each property that came back
		/// non-empty.
		/// </summary>
		public static ArrayList GetHDDProperties()
		{
			ArrayList arrayList = new ArrayList();
			HddSerial.AddHDDPropertyToList(arrayList);
			return arrayList;
		}
		/// <summary>
		/// Always four entries in "Label = value" form, empty values included.
		/// </summary>
		public static ArrayList GetHDDPropertiesAll()
		{
			ArrayList arrayList = new ArrayList();
			HddSerial.AddHDDPropertyToListAll(arrayList);
			return arrayList;
		}
		/// <summary>
		/// Each getter runs the full drive query and returns one of its four outputs, discarding
		/// the rest.
		/// </summary>
		public static string GetHDDSerial()
		{
			string vendor = string.Empty;
			string product = string.Empty;
			string revision = string.Empty;
			string result = string.Empty;
			HddSerial.AddHDDPropertyToList(ref vendor, ref product, ref revision, ref result);
			return result;
		}
		public static string GetHDDVendor()
		{
			string result = string.Empty;
			string product = string.Empty;
			string revision = string.Empty;
			string serial = string.Empty;
			HddSerial.AddHDDPropertyToList(ref result, ref product, ref revision, ref serial);
			return result;
		}
		public static string GetHDDProduct()
		{
			string vendor = string.Empty;
			string result = string.Empty;
			string revision = string.Empty;
			string serial = string.Empty;
			HddSerial.AddHDDPropertyToList(ref vendor, ref result, ref revision, ref serial);
			return result;
		}
		public static string GetHDDRevision()
		{
			string vendor = string.Empty;
			string product = string.Empty;
			string result = string.Empty;
			string serial = string.Empty;
			HddSerial.AddHDDPropertyToList(ref vendor, ref product, ref result, ref serial);
			return result;
		}
		private static void AddHDDPropertyToList(ArrayList list)
		{
			list.Clear();
			string vendor = string.Empty;
			string product = string.Empty;
			string revision = string.Empty;
			string serial = string.Empty;
			HddSerial.AddHDDPropertyToList(ref vendor, ref product, ref revision, ref serial);
			if (vendor != string.Empty)
			{
				list.Add("VendorID: " + vendor);
			}
			if (product != string.Empty)
			{
				list.Add("ProductID: " + product);
			}
			if (revision != string.Empty)
			{
				list.Add("Revision: " + revision);
			}
			if (serial != string.Empty)
			{
				list.Add("Serial number: " + serial);
			}
		}
		private static void AddHDDPropertyToListAll(ArrayList list)
		{
			list.Clear();
			string vendor = string.Empty;
			string product = string.Empty;
			string revision = string.Empty;
			string serial = string.Empty;
			HddSerial.AddHDDPropertyToList(ref vendor, ref product, ref revision, ref serial);
			list.Add("VendorID = " + vendor);
			list.Add("ProductID = " + product);
			list.Add("Revision = " + revision);
			list.Add("Serial number = " + serial);
		}
		/// <summary>
		/// Cached values are copied into the outputs first. If the drive then opens, each output is
		/// reset and re-read, and the cache is overwritten with whatever was read, even empty
		/// strings. If CreateFile fails, the outputs keep the cached values, or stay as passed in
		/// when nothing is cached.
		/// </summary>
		private static void AddHDDPropertyToList(ref string vendorID, ref string productID, ref string revision, ref string serialNumber)
		{
			if (HddSerial.m_Vendor != string.Empty || HddSerial.m_Product != string.Empty || HddSerial.m_Revision != string.Empty || HddSerial.m_Serial != string.Empty)
			{
				vendorID = HddSerial.m_Vendor;
				productID = HddSerial.m_Product;
				revision = HddSerial.m_Revision;
				serialNumber = HddSerial.m_Serial;
			}
			// Resolved on every call; GetBootDrive falls back to PHYSICALDRIVE0 when no boot
			// partition is found.
			HddSerial.DRIVE_NAME = HddSerial.GetBootDrive();
			IntPtr hDevice = HddSerial.CreateFile(HddSerial.DRIVE_NAME, HddSerial.GENERIC_READ, HddSerial.FILE_SHARE_READ | HddSerial.FILE_SHARE_WRITE, IntPtr.Zero, HddSerial.OPEN_EXISTING, 0, IntPtr.Zero);
			if (hDevice != (IntPtr)HddSerial.INVALID_HANDLE_VALUE)
			{
				try
				{
					HddSerial.STORAGE_PROPERTY_QUERY query = default(HddSerial.STORAGE_PROPERTY_QUERY);
					query.PropertyId = HddSerial.STORAGE_PROPERTY_ID.StorageDeviceProperty;
					query.QueryType = HddSerial.STORAGE_QUERY_TYPE.PropertyStandardQuery;
					int querySize = Marshal.SizeOf(typeof(HddSerial.STORAGE_PROPERTY_QUERY));
					IntPtr queryBuffer = Marshal.AllocHGlobal(querySize);
					Marshal.StructureToPtr(query, queryBuffer, true);
					IntPtr descriptorBuffer = Marshal.AllocHGlobal(1024);
					int bytesReturned;
					HddSerial.DeviceIoControl(hDevice, HddSerial.IOCTL_STORAGE_QUERY_PROPERTY, queryBuffer, querySize, descriptorBuffer, 1024, out bytesReturned, IntPtr.Zero);
					HddSerial.STORAGE_DEVICE_DESCRIPTOR descriptor = (HddSerial.STORAGE_DEVICE_DESCRIPTOR)Marshal.PtrToStructure(descriptorBuffer, typeof(HddSerial.STORAGE_DEVICE_DESCRIPTOR));
					// String addresses are this base plus an offset. Example: a buffer at 0x1000
					// with SerialNumberOffset 0x60 puts the serial string at 0x1060.
					int baseAddress = descriptorBuffer.ToInt32();
					vendorID = string.Empty;
					// Each string is read only when its offset is non-zero, and a read that throws
					// leaves that output empty instead of ending the query.
					if (descriptor.VendorIdOffset > 0u)
					{
						try
						{
							vendorID = Marshal.PtrToStringAnsi(new IntPtr(baseAddress + descriptor.VendorIdOffset));
						}
						catch
						{
						}
					}
					productID = string.Empty;
					if (descriptor.ProductIdOffset > 0u)
					{
						try
						{
							productID = Marshal.PtrToStringAnsi(new IntPtr(baseAddress + descriptor.ProductIdOffset));
						}
						catch
						{
						}
					}
					revision = string.Empty;
					if (descriptor.ProductRevisionOffset > 0u)
					{
						try
						{
							revision = Marshal.PtrToStringAnsi(new IntPtr(baseAddress + descriptor.ProductRevisionOffset));
						}
						catch
						{
						}
					}
					serialNumber = string.Empty;
					if (descriptor.SerialNumberOffset > 0u)
					{
						try
						{
							serialNumber = Marshal.PtrToStringAnsi(new IntPtr(baseAddress + descriptor.SerialNumberOffset));
						}
						catch
						{
						}
					}
					// Both buffers are freed before the cache update; the finally block closes the
					// handle even if marshalling throws.
					Marshal.FreeHGlobal(descriptorBuffer);
					Marshal.FreeHGlobal(queryBuffer);
					HddSerial.m_Vendor = vendorID;
					HddSerial.m_Product = productID;
					HddSerial.m_Revision = revision;
					HddSerial.m_Serial = serialNumber;
				}
				finally
				{
					HddSerial.CloseHandle(hDevice);
				}
			}
		}
		/// <summary>
		/// Scans PHYSICALDRIVE0 through PHYSICALDRIVE99 and returns the first drive name with a
		/// partition whose BootIndicator is 1, or PHYSICALDRIVE0 when none has one. Drives that
		/// cannot be opened are skipped without being counted. Drives that open but fail the layout
		/// query count as failures, and six failures with no successful layout read between them
		/// stop the scan.
		/// </summary>
		public static string GetBootDrive()
		{
			string bootDrive = "\\\\.\\PHYSICALDRIVE0";
			int failures = 0;
			for (int i = 0; i < 100; i++)
			{
				string driveName = string.Format("\\\\.\\PHYSICALDRIVE{0}", i);
				IntPtr hDevice = HddSerial.CreateFile(driveName, HddSerial.GENERIC_READ, HddSerial.FILE_SHARE_READ | HddSerial.FILE_SHARE_WRITE, IntPtr.Zero, HddSerial.OPEN_EXISTING, 0, IntPtr.Zero);
				if (hDevice != (IntPtr)HddSerial.INVALID_HANDLE_VALUE)
				{
					try
					{
						try
						{
							IntPtr buffer = Marshal.AllocHGlobal(1024);
							int bytesReturned;
							if (!HddSerial.DeviceIoControl(hDevice, HddSerial.IOCTL_DISK_GET_DRIVE_LAYOUT, IntPtr.Zero, 0, buffer, 1024, out bytesReturned, IntPtr.Zero))
							{
								failures++;
								if (failures > 5)
								{
									break;
								}
							}
							else
							{
								failures = 0;
								HddSerial.DRIVE_LAYOUT_INFORMATION layout = (HddSerial.DRIVE_LAYOUT_INFORMATION)Marshal.PtrToStructure(buffer, typeof(HddSerial.DRIVE_LAYOUT_INFORMATION));
								// Skip the 8-byte layout header to reach the first partition
								// entry.
								buffer = new IntPtr(buffer.ToInt32() + 8);
								int partition = 0;
								while ((long)partition < (long)((ulong)layout.PartitionCount))
								{
									HddSerial.PARTITION_INFORMATION partitionInfo = (HddSerial.PARTITION_INFORMATION)Marshal.PtrToStructure(buffer, typeof(HddSerial.PARTITION_INFORMATION));
									if (partitionInfo.BootIndicator == 1)
									{
										bootDrive = driveName;
										return bootDrive;
									}
									// The entry stride comes from the bytes returned, not the
									// struct size. Example: 136 bytes returned with PartitionCount
									// 4 gives (136 - 8) / 4 = 32 bytes per entry. With
									// PartitionCount 0 the loop never runs, so this never divides
									// by zero.
									buffer = new IntPtr(buffer.ToInt32() + (bytesReturned - 8) / (long)((ulong)layout.PartitionCount));
									partition++;
								}
							}
						}
						catch (Exception ex)
						{
							// A marshalling error is logged and the scan moves on to the next
							// drive; the handle still closes in finally.
							Log.Write("HDDSerial", ex.ToString());
						}
					}
					finally
					{
						HddSerial.CloseHandle(hDevice);
					}
				}
			}
			return bootDrive;
		}
	}
}

/*
 * Converts stored user privilege values after the print-check permission groups swapped meaning.
 * Run loads the whole SAUserPvg table and skips rows flagged as deleted. It rejects any key that
 * is not a PermissionObject, rewrites each remaining value through ConvertSaUserPvgValue, and
 * saves the table with UpdateDir. The changes are made in a transaction that is opened and closed
 * here only when the caller has none.
 */
using System;
using System.Data;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using QuaneRen.Globals;

namespace QuaneRen.MP2003.Update
{
	internal class UserPvgParentUpdate
	{
		string newVersion;
		SystemType systemType;

		public UserPvgParentUpdate( string newVersion , SystemType systemType )
		{
			this.newVersion = newVersion;
			this.systemType = systemType;
		}

		public void Run( IMPDataBase dataBase )
		{
			bool inNewTransaction = false;
			// The table is read before the transaction is begun.
			DataTable table = dataBase.GetDir( SyncConst.SAUserPvg.TableName );
			try
			{
				if ( !dataBase.InTransaction() )
				{
					dataBase.BeginTransaction();
					inNewTransaction = true;
				}

				foreach ( DataRow row in table.Rows )
				{
					int delFlag = Convert.ToInt32( row[ SyncConst.DelFlagField ] );
					// Rows with delete flag 1 are left as they are.
					if ( delFlag == 1 ) continue;

					int key = Convert.ToInt32( row[ SyncConst.SAUserPvg.SAUserPvgKey ] );
					int valOld = Convert.ToInt32( row[ SyncConst.SAUserPvg.SAUserPvgValue ] );
					// One unknown key aborts the whole run, and no rows are saved.
					if ( !Enum.IsDefined( typeof ( UserPermission.PermissionObject ) , key ) )
						throw new MPException( "Unknown pvgKey" );
					UserPermission.PermissionObject keyEnum = ( UserPermission.PermissionObject ) key;
					// Every non-deleted row is written back, even when its value is unchanged.
					row[ SyncConst.SAUserPvg.SAUserPvgValue ] = ConvertSaUserPvgValue( keyEnum , valOld );
				}

				dataBase.UpdateDir( table );

				if ( inNewTransaction )
					dataBase.EndTransaction( true );
			}
			catch
			{
				if ( inNewTransaction )
					dataBase.EndTransaction( false );
				throw;
			}
		}

		/// <summary>
		/// Moves the old bit 64 to bit 8 for CanPrintCheck or to bit 1 for Print, then keeps only
		/// the bits within 63. For example, CanPrintCheck 70 gives 70|8=78, and 78&amp;63=14.
		/// Values without bit 64, and all other keys, are returned unchanged.
		/// </summary>
		static int ConvertSaUserPvgValue( UserPermission.PermissionObject key , int val )
		{
			const int oldCanReprint = 64;
			const int lowBitsMask = 63;
			const int newCanPrintCreditCheck = 8;
			const int newCanPrintCashCheck = 1;

			int valNew = val;
			switch ( key )
			{
				case UserPermission.PermissionObject.CanPrintCheck:// была группа "cash check", стала "credit check"
					if ( ( val & oldCanReprint ) == oldCanReprint )
					{
						valNew = val | newCanPrintCreditCheck;
						valNew &= lowBitsMask;
					}
					break;
				case UserPermission.PermissionObject.Print:// была группа "credit check", стала "cash check"
					if ( ( val & oldCanReprint ) == oldCanReprint )
					{
						valNew = val | newCanPrintCashCheck;
						valNew &= lowBitsMask;
					}
					break;
			}

			return valNew;
		}
	}
}

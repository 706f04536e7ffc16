using System;
using System.Collections.Generic;

namespace S7Classic
{
    // ---------------------------------------------------------------------
    // Block variables (declaration of the block itself)
    // ---------------------------------------------------------------------

    internal partial class S7Variables
    {
        #region Private methods

        // -----------------------------------------------------------------
        // S7Variables.GetVariables
        // -----------------------------------------------------------------

        /// <summary>
        /// An instance DB takes the variables of its FB/SFB; any other block parses its own
        /// declaration, one variable per top-level item of each section. Never null.
        /// </summary>
        private unsafe IVariable[] GetVariables()
        {
            short number = 0;
            if ( m_Object.GetAttribute( AutIds.AttrInstanceOfFB, &number ) && number != 0 )
                return GetVariables( BLOCKTYPE.FB, ( ushort ) number );
            if ( m_Object.GetAttribute( AutIds.AttrInstanceOfSFB, &number ) && number != 0 )
                return GetVariables( BLOCKTYPE.SFB, ( ushort ) number );

            List<IVariable> variables = new List<IVariable>();
            tagTOD* hBlock = m_Object.op_Explicit();
            S7VarsSection* section;
            for ( int index = 0; ( section = NativeApi.GetSection( hBlock, index ) ) != null; index++ )
            {
                // Parse moves position past the items a STRUCT or ARRAY consumes.
                for ( ushort position = 0; position < NativeApi.GetItemCount( section ); position++ )
                {
                    S7Variable variable;
                    S7Variable.Parse( Block, NativeApi.GetItem( section, position ), section, &position, null, out variable );
                    variables.Add( variable );
                }
            }
            return variables.ToArray();
        } // GetVariables

        #endregion
    } // S7Variables
}

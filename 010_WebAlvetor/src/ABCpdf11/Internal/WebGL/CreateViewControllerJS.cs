using System;
using System.Text;
using System.IO;
#if WINDOWS_UWP
#endif

namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
	internal class CreateViewControllerJS
	{
		#region Public functions

		/// <summary>
		/// function to write the WebGL view controller script
		/// </summary>
		/// <param name="targetFolder"> the target folder </param>
		/// <returns> true if success, false otherwise </returns>
		public static bool WriteViewControllerScript( string targetFolder )
		{
			if( targetFolder == null || targetFolder.Length == 0 )
				return false;

			string targetFile = Path.Combine( targetFolder, Filename );

			Indent indent = new Indent( 4, "\n" );

			StringBuilder result = new StringBuilder();

			WriteViewControllerContents( ref result, ref indent );

			File.WriteAllText( targetFile, result.ToString() );

			return true;
		}

		/// <summary>
		/// returns the file name for the viewcontroller script
		/// </summary>
		public static string Filename
		{
			get
			{
				return "viewcontroller.js";
			}
		}
#endregion

#region Main viewcontroller function
		
		private static void WriteViewControllerContents( ref StringBuilder outstr, ref Indent indent )
		{
			WriteViewControllerSettingsFunction( ref outstr, ref indent );

			WriteViewControllerFunction( ref outstr, ref indent );
		}

		private static void WriteViewControllerSettingsFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append( "function ViewControllerSettings()\n" )
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append( "this.canvas = null;\n" )
				.Append( indent.String ).Append( "this.callback = null;\n" )
				.Append( indent.String ).Append( "this.nearClip = 1;\n" )
				.Append( indent.String ).Append( "this.farClip = 10000;\n" )
				.Append( indent.String ).Append( "this.viewDistance = 1000;\n" )
				.Append( indent.String ).Append( "this.initialModelPos = null;\n" )
				.Append( indent.String ).Append( "this.dir = null;\n" )
				.Append( indent.String ).Append( "this.up = null;\n" )
				.Append( indent.String ).Append( "this.moveKey = null;\n" )
				.Append( indent.String ).Append( "this.zoomKey = null;\n" )
				.Append( indent.String ).Append( "this.resetKey = null;\n" )
				.Append( indent.String ).Append( "this.modelRotateKey = null;\n" )
				.Append( indent.String ).Append( "this.allowQWEASDRotation = false;\n" )
				.Append( indent.String ).Append( "this.allowMouseWheelZoom = false;\n" )
				.Append( indent.String ).Append( "this.mouseWheelIncrement = 50;\n" )
				.Append( indent.String ).Append( "this.allowModifications = false;\n\n" )
				.Append( indent.String ).Append( "this.isValid = function()\n" )
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append( "if( !this.canvas ||\n" )
				.Append( indent.More() ).Append( "!this.callback ||\n" )
				.Append( indent.String ).Append( "!this.initialModelPos ||\n" )
				.Append( indent.String ).Append( "!this.dir ||\n" )
				.Append( indent.String ).Append( "!this.up )\n" )
				.Append( indent.String ).Append( "return false;\n\n" )

				.Append( indent.Less( 1, false ) ).Append( "return true;\n" )
				.Append( indent.CloseBlock() )
				.Append( indent.CloseBlock() );
		}

		private static void WriteViewControllerFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( "\n" ).Append( indent.String ).Append( "function ViewController(settings)\n" )
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append( "// safety check\n" )
				.Append( indent.String ).Append( "if( !settings || typeof settings !== 'object' || settings.isValid() === false )\n" )
				.Append( indent.More() ).Append( "throw new Error(\"ViewController needs to be created with a valid instance of ViewControllerSettings!\");\n\n" )

				.Append( indent.Less( 1, true ) );

			WriteViewControllerMembers( ref outstr, ref indent );

			WriteViewControllerFunctions( ref outstr, ref indent );

			outstr.Append( indent.String ).Append( "// reset center and view\n" )
				.Append( indent.String ).Append( "setCenter();\n" )
				.Append( indent.String ).Append( "doResetView();\n\n" )

				.Append( indent.String ).Append( "// add event listeners\n" )
				.Append( indent.String ).Append( "if( settings.allowModifications )\n" )
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append( "settings.canvas.addEventListener(\"mousedown\", onMouseDown, false);\n" )
				.Append( indent.String ).Append( "if( settings.allowMouseWheelZoom )\n" )
				.Append( indent.More() ).Append( "settings.canvas.addEventListener(\"wheel\", onMouseWheel, false);\n" )

				.Append( indent.Less( 1,false ) ).Append( "document.addEventListener(\"keydown\", onKeyDown, false);\n" )
				.Append( indent.String ).Append( "document.addEventListener(\"keyup\", onKeyUp, false);\n" )
				.Append( indent.CloseBlock() )
				.Append( indent.CloseBlock() );
		}

		#region Member variables
		private static void WriteViewControllerMembers( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append( "// member variables\n" )
				.Append( indent.String ).Append( "var m_viewDist = settings.viewDistance;\n" )
				.Append( indent.String ).Append( "var m_xAxis = vec3.create();\n" )
				.Append( indent.String ).Append( "var m_yAxis = vec3.create();\n" )
				.Append( indent.String ).Append( "var m_zAxis = vec3.create();\n" )
				.Append( indent.String ).Append( "var m_xCenter;\n" )
				.Append( indent.String ).Append( "var m_yCenter;\n" )
				.Append( indent.String ).Append( "var m_radius;\n" )
				.Append( indent.String ).Append( "var m_radiusSquare;\n" )
				.Append( indent.String ).Append( "var m_lastX;\n" )
				.Append( indent.String ).Append( "var m_lastY;\n" )
				.Append( indent.String ).Append( "var m_distanceDelta = settings.mouseWheelIncrement;\n" )
				.Append( indent.String ).Append( "var m_isRotating = false;\n" )
				.Append( indent.String ).Append( "var m_isMoving = false;\n" )
				.Append( indent.String ).Append( "var m_isZooming = false;\n" )
				.Append( indent.String ).Append( "var m_isModelRotating = false;\n" )
				.Append( indent.String ).Append( "var m_modelRotateKeyDown = false;\n" )
				.Append( indent.String ).Append( "var m_moveKeyDown = false;\n" )
				.Append( indent.String ).Append( "var m_zoomKeyDown = false;\n" )
				.Append( indent.String ).Append( "var m_nearClip = settings.nearClip;\n" )
				.Append( indent.String ).Append( "var m_farClip = settings.farClip;\n" )
				.Append( indent.String ).Append( "var m_modelPos;\n" )
				.Append( indent.String ).Append( "var m_modelMat;\n\n" );
		}
		#endregion
	
	#region Helper functions

		private static void WriteViewControllerFunctions( ref StringBuilder outstr, ref Indent indent )
		{
			WritePublicMemberFunctions( ref outstr, ref indent );

			WriteMouseDownHandler( ref outstr, ref indent );
			WriteMouseUpHandler( ref outstr, ref indent );
			WriteMouseMoveHandler( ref outstr, ref indent );
			WriteMouseWheelHandler( ref outstr, ref indent );

			WriteKeyDownHandler( ref outstr, ref indent );
			WriteKeyUpHandler( ref outstr, ref indent );

			WriteModelRotateFunction( ref outstr, ref indent );
			WriteModelStepRotateFunction( ref outstr, ref indent );
			WriteModelMoveFunction( ref outstr, ref indent );
			WriteRotateFunction( ref outstr, ref indent );

			WriteZoomFunction( ref outstr, ref indent );
			WriteRayFunction( ref outstr, ref indent );
			WriteReflectFunction( ref outstr, ref indent );
			WriteModelTransformFunction( ref outstr, ref indent );
			WriteViewTransformFunction( ref outstr, ref indent );

			WriteSetViewFunction( ref outstr, ref indent );
			WriteResetViewFunction( ref outstr, ref indent );
			WriteSetCenterFunction( ref outstr, ref indent );
		}

		private static void WritePublicMemberFunctions( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// set the view (by direction, and up vectors, and distance from the origin)\n")
				.Append( indent.String ).Append("this.setView = function(dir, up, distance)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("setCenter();\n")
				.Append( indent.String ).Append("doSetView(dir, up, distance);\n")
				.Append( indent.CloseBlock( 2 ) );

			outstr.Append( indent.String ).Append("// reset the view to the original settings\n")
				.Append( indent.String ).Append("this.resetView = function()\n")
				.Append( indent.CreateSimpleBlock("doResetView();\n",2 ) );

			outstr.Append( indent.String ).Append("// get a mat4 object representing the current view matrix\n")
				.Append( indent.String ).Append("this.getViewMatrix = function()\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("return mat4.fromValues( m_xAxis[0], m_yAxis[0],  m_zAxis[0], 0,\n")
				.Append( indent.More(6) ).Append("m_xAxis[1], m_yAxis[1],  m_zAxis[1], 0,\n")
				.Append( indent.String ).Append("m_xAxis[2], m_yAxis[2],  m_zAxis[2], 0,\n")
				.Append( indent.More(2) ).Append(" 0,          0, -m_viewDist, 1);\n")
				.Append( indent.Less(8,true) )
				.Append( indent.CloseBlock(2) );

			outstr.Append( indent.String ).Append("// get a mat4 object representing the current model matrix\n")
				.Append( indent.String ).Append("this.getModelMatrix = function()\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("return m_modelMat;\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteMouseDownHandler( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// upon mousedown event, register listeners for mousemove and mouseup events, and update state\n")
				.Append( indent.String ).Append("function onMouseDown(event)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("if( m_isRotating || m_isMoving || m_isZooming || m_isModelRotating )\n")
				.Append( indent.More() ).Append("return;\n\n")

				.Append( indent.Less(1,true) ).Append( indent.String ).Append("if( m_modelRotateKeyDown )\n")
				.Append( indent.More() ).Append("m_isModelRotating = true;\n")
				.Append( indent.Less(1,false) ).Append("else if( m_moveKeyDown )\n")
				.Append( indent.More() ).Append("m_isMoving = true;\n")
				.Append( indent.Less(1,false) ).Append("else if( m_zoomKeyDown )\n")
				.Append( indent.More() ).Append("m_isZooming = true;\n")
				.Append( indent.Less(1,false) ).Append("else\n")
				.Append( indent.More() ).Append("m_isRotating = true;\n\n")

				.Append( indent.Less(1,true) ).Append( indent.String ).Append("document.addEventListener(\"mousemove\", onMouseMove, false);\n")
				.Append( indent.String ).Append("document.addEventListener(\"mouseup\", onMouseUp, false);\n\n")

				.Append( indent.String ).Append("var clrect = settings.canvas.getBoundingClientRect();\n")
				.Append( indent.String ).Append("m_lastX = window.pageXOffset + event.clientX - clrect.left;\n")
				.Append( indent.String ).Append("m_lastY = window.pageYOffset + event.clientY - clrect.top;\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteMouseUpHandler( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// upon mouseup event, unregister listeners for mousemove and mouseup events, and update state\n")
				.Append( indent.String ).Append("function onMouseUp(event)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("if( !m_isRotating && !m_isMoving && !m_isZooming && !m_isModelRotating )\n")
				.Append( indent.More() ).Append("return;\n\n")

				.Append( indent.Less(1,true) ).Append( indent.String ).Append("document.removeEventListener(\"mousemove\", onMouseMove, false);\n")
				.Append( indent.String ).Append("document.removeEventListener(\"mouseup\", onMouseUp, false);\n\n")

				.Append( indent.String ).Append("m_isRotating = m_isMoving = m_isZooming = m_isModelRotating = false;\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteMouseMoveHandler( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// if we are dragging, update the view transform to reflect the user input\n")
				.Append( indent.String ).Append("function onMouseMove(event)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var clrect = settings.canvas.getBoundingClientRect();\n")
				.Append( indent.String ).Append("var newX = window.pageXOffset + event.clientX - clrect.left;\n")
				.Append( indent.String ).Append("var newY = window.pageYOffset + event.clientY - clrect.top;\n\n")

				.Append( indent.String ).Append("if( m_isModelRotating )\n")
				.Append( indent.CreateSimpleBlock("doModelRotate(newX, newY);\n",1) )
				.Append( indent.String ).Append("else if( m_isRotating )\n")
				.Append( indent.CreateSimpleBlock("doRotate(newX, newY);\n",1) )
				.Append( indent.String ).Append("else if( m_isMoving )\n")
				.Append( indent.CreateSimpleBlock("doModelMove(newX, newY);\n",1) )
				.Append( indent.String ).Append("else if( m_isZooming)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var deltaY = newY - m_lastY;\n")
				.Append( indent.String ).Append("doZoom(deltaY);\n")
				.Append( indent.CloseBlock(2) )

				.Append( indent.String ).Append("m_lastX = newX;\n")
				.Append( indent.String ).Append("m_lastY = newY;\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteMouseWheelHandler( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// handle mouse wheel (for zooming)\n")
				.Append( indent.String ).Append("function onMouseWheel(event)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var delta = (m_distanceDelta ? m_distanceDelta : Math.abs(event.deltaY));\n\n")

				.Append( indent.String ).Append("if( event.deltaY < 0 )\n")
				.Append( indent.More() ).Append("doZoom(-delta);\n")
				.Append( indent.Less(1,false) ).Append("else\n")
				.Append( indent.More() ).Append("doZoom(delta);\n")

				.Append( indent.Less(1,true) )
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteKeyDownHandler( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// handle keydown events\n")
				.Append( indent.String ).Append("function onKeyDown(event)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("if( settings.modelRotateKey && event.key === settings.modelRotateKey )\n")
				.Append( indent.More() ).Append("m_modelRotateKeyDown = true;\n")
				.Append( indent.Less(1,false) ).Append("else if( settings.moveKey && event.key === settings.moveKey )\n")
				.Append( indent.More() ).Append("m_moveKeyDown = true;\n")
				.Append( indent.Less(1,false) ).Append("else if( settings.zoomKey && event.key === settings.zoomKey )\n")
				.Append( indent.More() ).Append("m_zoomKeyDown = true;\n")
				.Append( indent.Less(1,false) ).Append("else if( settings.resetKey && event.key === settings.resetKey )\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("doResetView();\n")
				.Append( indent.String ).Append("settings.callback();\n")
				.Append( indent.CloseBlock(1) )
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteKeyUpHandler( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// handle keyup events\n")
				.Append( indent.String ).Append("function onKeyUp(event)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("if( settings.modelRotateKey && event.key === settings.modelRotateKey )\n")
				.Append( indent.More() ).Append("m_modelRotateKeyDown = false;\n")
				.Append( indent.Less(1,false) ).Append("else if( settings.moveKey && event.key === settings.moveKey )\n")
				.Append( indent.More() ).Append("m_moveKeyDown = false;\n")
				.Append( indent.Less(1,false) ).Append("else if( settings.zoomKey && event.key === settings.zoomKey )\n")
				.Append( indent.More() ).Append("m_zoomKeyDown = false;\n")
				.Append( indent.Less(1,false) ).Append("else if( settings.allowQWEASDRotation &&\n")
				.Append( indent.More(2) ).Append("(event.key == \"a\" || event.key == \"s\" || event.key == \"d\" ||\n")
				.Append( indent.String ).Append(" event.key == \"q\" || event.key == \"w\" || event.key == \"e\") )\n")
				.Append( indent.Less(2,true) )
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("doModelStepRotation( event.key );\n")
				.Append( indent.String ).Append("settings.callback();\n")
				.Append( indent.CloseBlock(1) )
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteModelRotateFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// calculate model rotation\n")
				.Append( indent.String ).Append("function doModelRotate(x, y)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var ray1 = castRay(m_lastX, m_lastY);\n")
				.Append( indent.String ).Append("var ray2 = castRay(x, y);\n\n")

				.Append( indent.String ).Append("doModelTransform(ray1, ray2);\n\n")

				.Append( indent.String ).Append("settings.callback();\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteModelStepRotateFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// rotate model in 90 degree steps along the main axis (keys hardcoded)\n")
				.Append( indent.String ).Append("function doModelStepRotation( key )\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("if( key == \"a\" )\n")
				.Append( indent.More() ).Append("mat4.rotateX( m_modelMat, m_modelMat, Math.PI / 2.0 );\n")
				.Append( indent.Less(1,false) ).Append("else if( key == \"d\" )\n")
				.Append( indent.More() ).Append("mat4.rotateX( m_modelMat, m_modelMat, -Math.PI / 2.0 );\n")
				.Append( indent.Less(1,false) ).Append("else if( key == \"w\" )\n")
				.Append( indent.More() ).Append("mat4.rotateY( m_modelMat, m_modelMat, Math.PI / 2.0 );\n")
				.Append( indent.Less(1,false) ).Append("else if( key == \"s\" )\n")
				.Append( indent.More() ).Append("mat4.rotateY( m_modelMat, m_modelMat, -Math.PI / 2.0 );\n")
				.Append( indent.Less(1,false) ).Append("else if( key == \"q\" )\n")
				.Append( indent.More() ).Append("mat4.rotateZ( m_modelMat, m_modelMat, Math.PI / 2.0 );\n")
				.Append( indent.Less(1,false) ).Append("else if( key == \"e\" )\n")
				.Append( indent.More() ).Append("mat4.rotateZ( m_modelMat, m_modelMat, -Math.PI / 2.0 );\n")
				.Append( indent.Less(1,true) )
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteModelMoveFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// calculate model movement\n")
				.Append( indent.String ).Append("function doModelMove(x, y)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var deltaX = x - m_lastX;\n")
				.Append( indent.String ).Append("var deltaY = m_lastY - y;\n\n")

				.Append( indent.String ).Append("if( deltaX != 0 )\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var relX = vec3.clone(m_xAxis);\n")
				.Append( indent.String ).Append("vec3.scale(relX, relX, deltaX);\n")
				.Append( indent.String ).Append("vec3.add(m_modelPos, m_modelPos, relX);\n")
				.Append( indent.CloseBlock(2) )

				.Append( indent.String ).Append("if( deltaY != 0 )\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var relY = vec3.clone(m_yAxis);\n")
				.Append( indent.String ).Append("vec3.scale(relY, relY, deltaY);\n")
				.Append( indent.String ).Append("vec3.add(m_modelPos, m_modelPos, relY);\n")
				.Append( indent.CloseBlock(2) )

				.Append( indent.String ).Append("m_modelMat[12] = m_modelPos[0];\n")
				.Append( indent.String ).Append("m_modelMat[13] = m_modelPos[1];\n")
				.Append( indent.String ).Append("m_modelMat[14] = m_modelPos[2];\n\n")

				.Append( indent.String ).Append("settings.callback();\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteRotateFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// calculate view rotation\n")
				.Append( indent.String ).Append("function doRotate(x, y)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var ray1 = castRay(m_lastX, m_lastY);\n")
				.Append( indent.String ).Append("var ray2 = castRay(x, y);\n\n")

				.Append( indent.String ).Append("doViewTransform(ray1, ray2);\n\n")

				.Append( indent.String ).Append("settings.callback();\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteZoomFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// update view distance for zoom\n")
				.Append( indent.String ).Append("function doZoom(deltaY)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("if( deltaY > 0 )\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("if( m_viewDist + deltaY < m_farClip / 2 )\n")
				.Append( indent.More() ).Append("m_viewDist += deltaY;\n")
				.Append( indent.Less(1,false) ).Append("else\n")
				.Append( indent.More() ).Append("m_viewDist = m_farClip / 2;\n")
				.Append( indent.Less(1,true) )
				.Append( indent.CloseBlock() )
				.Append( indent.String ).Append("else\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("if( m_viewDist + deltaY > m_nearClip * 2 )\n")
				.Append( indent.More() ).Append("m_viewDist += deltaY;\n")
				.Append( indent.Less(1,false) ).Append("else\n")
				.Append( indent.More() ).Append("m_viewDist = m_nearClip * 2;\n")
				.Append( indent.Less(1,true) )
				.Append( indent.CloseBlock(2) )

				.Append( indent.String ).Append("settings.callback();\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteRayFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// cast a ray from the user input position\n")
				.Append( indent.String ).Append("function castRay(x, y)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var dx = m_isModelRotating ? m_xCenter - x : x - m_xCenter;\n")
				.Append( indent.String ).Append("var dy = m_isModelRotating ? y - m_yCenter : m_yCenter - y;\n")
				.Append( indent.String ).Append("var vx = dx * m_xAxis[0] + dy * m_yAxis[0];\n")
				.Append( indent.String ).Append("var vy = dx * m_xAxis[1] + dy * m_yAxis[1];\n")
				.Append( indent.String ).Append("var vz = dx * m_xAxis[2] + dy * m_yAxis[2];\n")
				.Append( indent.String ).Append("var distSquare = vx * vx + vy * vy + vz * vz;\n")
				.Append( indent.String ).Append("if (distSquare > m_radiusSquare)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("return vec3.fromValues(vx, vy, vz);\n")
				.Append( indent.CloseBlock() )
				.Append( indent.String ).Append("else\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var z = Math.sqrt(m_radiusSquare - distSquare);\n")
				.Append( indent.String ).Append("return vec3.fromValues(vx + z * m_zAxis[0], vy + z * m_zAxis[1], vz + z * m_zAxis[2]);\n")
				.Append( indent.CloseBlock() )
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteReflectFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// reflect vector around the specified axis\n")
				.Append( indent.String ).Append("function reflectVector(output, axis, input)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("var s = 2 * (axis[0] * input[0] + axis[1] * input[1] + axis[2] * input[2]);\n")
				.Append( indent.String ).Append("output[0] = s * axis[0] - input[0];\n")
				.Append( indent.String ).Append("output[1] = s * axis[1] - input[1];\n")
				.Append( indent.String ).Append("output[2] = s * axis[2] - input[2];\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteModelTransformFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// do the model transformation based on two rays (last and current input based rays)\n")
				.Append( indent.String ).Append("function doModelTransform(ray1, ray2)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("vec3.normalize(ray1, ray1);\n")
				.Append( indent.String ).Append("vec3.normalize(ray2, ray2);\n")
				.Append( indent.String ).Append("var resVec = vec3.create();\n")
				.Append( indent.String ).Append("vec3.add(resVec, ray1, ray2);\n")
				.Append( indent.String ).Append("vec3.normalize(resVec, resVec);\n")

				.Append( indent.String ).Append("var temp = vec3.create();\n")
				.Append( indent.String ).Append("var xAxis = vec3.fromValues( m_modelMat[0], m_modelMat[1], m_modelMat[2] );\n")
				.Append( indent.String ).Append("var yAxis = vec3.fromValues( m_modelMat[4], m_modelMat[5], m_modelMat[6] );\n")
				.Append( indent.String ).Append("var zAxis = vec3.fromValues( m_modelMat[8], m_modelMat[9], m_modelMat[10] );\n")

				.Append( indent.String ).Append("reflectVector(temp, resVec, zAxis);\n")
				.Append( indent.String ).Append("reflectVector(zAxis, ray1, temp);\n")

				.Append( indent.String ).Append("reflectVector(temp, resVec, xAxis);\n")
				.Append( indent.String ).Append("reflectVector(xAxis, ray1, temp);\n")

				.Append( indent.String ).Append("reflectVector(temp, resVec, yAxis);\n")
				.Append( indent.String ).Append("reflectVector(yAxis, ray1, temp);\n\n")

				.Append( indent.String ).Append("m_modelMat[0] = xAxis[0]; m_modelMat[1] = xAxis[1]; m_modelMat[2] = xAxis[2];\n")
				.Append( indent.String ).Append("m_modelMat[4] = yAxis[0]; m_modelMat[5] = yAxis[1]; m_modelMat[6] = yAxis[2];\n")
				.Append( indent.String ).Append("m_modelMat[8] = zAxis[0]; m_modelMat[9] = zAxis[1]; m_modelMat[10] = zAxis[2];\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteViewTransformFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// do the view transformation based on two rays (last and current input based rays)\n")
				.Append( indent.String ).Append("function doViewTransform(ray1, ray2)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("vec3.normalize(ray1, ray1);\n")
				.Append( indent.String ).Append("vec3.normalize(ray2, ray2);\n")
				.Append( indent.String ).Append("var resVec = vec3.create();\n")
				.Append( indent.String ).Append("vec3.add(resVec, ray1, ray2);\n")
				.Append( indent.String ).Append("vec3.normalize(resVec, resVec);\n")

				.Append( indent.String ).Append("var temp = vec3.create();\n")
				.Append( indent.String ).Append("reflectVector(temp, resVec, m_zAxis);\n")
				.Append( indent.String ).Append("reflectVector(m_zAxis, ray1, temp);\n")

				.Append( indent.String ).Append("reflectVector(temp, resVec, m_xAxis);\n")
				.Append( indent.String ).Append("reflectVector(m_xAxis, ray1, temp);\n")

				.Append( indent.String ).Append("reflectVector(temp, resVec, m_yAxis);\n")
				.Append( indent.String ).Append("reflectVector(m_yAxis, ray1, temp);\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteSetViewFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// set the view using direction, and up vector as well as view distance\n")
				.Append( indent.String ).Append("function doSetView(dir, up, distance)\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("m_viewDist = distance;\n")
				.Append( indent.String ).Append("vec3.copy(m_zAxis, dir);\n")
				.Append( indent.String ).Append("vec3.normalize(m_zAxis, m_zAxis);\n")
				.Append( indent.String ).Append("vec3.copy(m_yAxis, m_zAxis);\n")

				.Append( indent.String ).Append("vec3.scale(m_yAxis, m_yAxis, vec3.dot(m_zAxis, up));\n")
				.Append( indent.String ).Append("vec3.subtract(m_yAxis, up, m_yAxis);\n")
				.Append( indent.String ).Append("vec3.normalize(m_yAxis, m_yAxis);\n")
				.Append( indent.String ).Append("vec3.cross(m_xAxis, m_yAxis, m_zAxis);\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteResetViewFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// reset view\n")
				.Append( indent.String ).Append("function doResetView()\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("m_modelPos = vec3.clone(settings.initialModelPos);\n")
				.Append( indent.String ).Append("m_modelMat = mat4.create();\n")
				.Append( indent.String ).Append("mat4.translate(m_modelMat, m_modelMat, m_modelPos);\n\n")

				.Append( indent.String ).Append("doSetView(settings.dir, settings.up, settings.viewDistance);\n")
				.Append( indent.CloseBlock(2) );
		}

		private static void WriteSetCenterFunction( ref StringBuilder outstr, ref Indent indent )
		{
			outstr.Append( indent.String ).Append("// sets the center based on the canvas size\n")
				.Append( indent.String ).Append("function setCenter()\n")
				.Append( indent.OpenBlock() )
				.Append( indent.String ).Append("m_xCenter = settings.canvas.clientWidth / 2;\n")
				.Append( indent.String ).Append("m_yCenter = settings.canvas.clientHeight / 2;\n")
				.Append( indent.String ).Append("m_radius = Math.min(m_xCenter, m_yCenter);\n")
				.Append( indent.String ).Append("m_radiusSquare = m_radius * m_radius;\n")
				.Append( indent.CloseBlock(2) );
		}
	#endregion
#endregion
	};
};
